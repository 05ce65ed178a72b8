/*
 * Names HTTP status 200, OK, as the success code.
 */
namespace WinSDK.Common.Def
{
    public class HttpStatusCodeConstants
    {
        public const int SuccessCode = 200;
    }
}
