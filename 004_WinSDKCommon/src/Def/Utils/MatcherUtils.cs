using System.Text.RegularExpressions;

namespace WinSDK.Common.Def.Utils
{
    public static class MatcherUtils
    {
        /// <summary>
        /// 11 digits of a mainland mobile number: 1, then 3 to 9, then 9 digits.
        /// </summary>
        public static bool isNumber11(string text)
        {
            return WinSDK.Client.ToolHelper.IsMobilePhone(text);
        }

        /// <summary>
        /// An account name has 6 to 20 letters, digits or underscores.
        /// </summary>
        public static bool matchUserName(string userName)
        {
            return !string.IsNullOrEmpty(userName) && Regex.IsMatch(userName, "^[A-Za-z0-9_]{6,20}$");
        }

        /// <summary>
        /// An 18-digit ID card number (the last may be X) whose check digit is right, or a 15-digit
        /// one.
        /// </summary>
        public static bool personIdValidation(string idCard)
        {
            if (string.IsNullOrEmpty(idCard))
            {
                return false;
            }
            if (Regex.IsMatch(idCard, "^\\d{15}$"))
            {
                return true;
            }
            if (!Regex.IsMatch(idCard, "^\\d{17}[\\dXx]$"))
            {
                return false;
            }
            int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
            string checks = "10X98765432";
            int sum = 0;
            for (int i = 0; i < 17; i++)
            {
                sum += (idCard[i] - '0') * weights[i];
            }
            return char.ToUpperInvariant(idCard[17]) == checks[sum % 11];
        }

        /// <summary>
        /// A real name: 2 to 20 Chinese characters, with the middle dot of transcribed names.
        /// </summary>
        public static bool isVaildationName(string name)
        {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^[\\u4e00-\\u9fa5·•]{2,20}$");
        }
    }
}
