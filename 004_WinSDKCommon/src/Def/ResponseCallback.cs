namespace WinSDK.Common.Def
{
    /// <summary>
    /// Receives the parsed reply of one HTTP request made by HttpUtils.
    /// </summary>
    public interface ResponseCallback<T>
    {
        void onSuccess(Response<T> data);

        void onFailure(int errorCode, string message);
    }
}
