namespace WinSDK.Common.Def.Utils
{
    public static class TextUtils
    {
        public static bool isEmpty(string str)
        {
            // True for null as well as for "".
            return string.IsNullOrEmpty(str);
        }
    }
}
