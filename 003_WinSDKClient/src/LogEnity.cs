/*
 * Reads the message and code from the protected data map: getMessage casts data["msg"] to string,
 * and getCode unboxes data["code"], which throws unless that entry holds a boxed int.
 */
using System;
using System.Collections.Generic;

namespace WinSDK.Client
{
    [Serializable]
    public class LogEnity
    {

        protected Dictionary<string, string> title;

        protected Dictionary<string, object> data;

        public string getMessage()
        {
            return (string)data["msg"];
        }

        public int getCode()
        {
            return (int)data["code"];
        }
    }
}
