/*
 * Mobile-binding data: a bind flag and a mobile number held as properties, with wrapper methods.
 * The no-argument setIsBindMobile returns the flag rather than setting it.
 */
using System;

namespace WinSDK.Client
{
    public class BindingEntity
    {
        public bool isBindMobile { get; set; }
        public string mobile { get; set; }

        public Boolean setIsBindMobile()
        {
            return isBindMobile;
        }

        public void setIsBindMobile(bool bindMobile)
        {
            isBindMobile = bindMobile;
        }

        public string getMobile()
        {
            return mobile;
        }

        public void setMobile(string mobile)
        {
            this.mobile = mobile;
        }
    }
}
