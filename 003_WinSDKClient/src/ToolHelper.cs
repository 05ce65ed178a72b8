/*
 * Format checks that return false for null or empty input and otherwise test a regular expression.
 */
using System.Text.RegularExpressions;

namespace WinSDK.Client
{
    public class ToolHelper
    {
        public static bool IsMobilePhone( string input )
        {
            if ( string.IsNullOrEmpty( input ) )
            {
                return false;
            }

            // Matches 11 digits that start with 1 followed by 3 to 9, as 13000000000 does.
            const string pattern =
                @"^1[3456789]\d{9}$";
            Regex regex = new Regex( pattern );
            return ( regex.IsMatch( input ) );
        }

        public static bool IsEmail( string input )
        {
            if ( string.IsNullOrEmpty( input ) )
            {
                return false;
            }

            // After @, accepts a bracketed IPv4 prefix or dotted labels, ending in 2 to 4 letters
            // or 1 to 3 digits.
            const string pattern =
                @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

            Regex regex = new Regex( pattern );
            return ( regex.IsMatch( input ) );
        }
    }
}
