/*
 * Plain token payload: user id and name, visitor, mobile-binding and password flags, real-name
 * status, NoneKid, a mobile number, exp and IsNewUser. It has no logic.
 */
namespace WinSDK.Client
{
    public class AccessToken
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public bool IsVisitor { get; set; }
        public bool IsBindMobile { get; set; }
        public bool IsPassWord { get; set; }
        public int RealNameStatus { get; set; }
        public int NoneKid { get; set; }
        public string MobileNumber { get; set; }
        public long exp { get; set; }

        public string IsNewUser { get; set; }
    }
}
