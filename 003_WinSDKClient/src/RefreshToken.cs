/*
 * Holds a RefreshId string, nbf and exp as longs, and iss and aud as strings, all as
 * auto-properties with no logic.
 */
namespace WinSDK.Client
{
    public class RefreshToken
    {
        public string RefreshId
        {
            get;
            set;
        }
        public long nbf
        {
            get;
            set;
        }
        public long exp
        {
            get;
            set;
        }
        public string iss
        {
            get;
            set;
        }
        public string aud
        {
            get;
            set;
        }
    }
}
