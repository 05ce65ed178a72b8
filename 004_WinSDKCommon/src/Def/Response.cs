/*
 * Wraps a server reply as a typed result, an integer errorCode and a message. The get and set
 * methods read and write the same auto-properties, so either form sees the same value.
 */
using System;

namespace WinSDK.Common.Def
{
    public class Response<T>
    {
        /**
         * 返回结果 除此之外均为错误CODE
         */
        public T result { get; set; }
        /**
         * 返回CODE
         * 1018 刷新SESSION
         */
        public int errorCode { get; set; }
        /**
         * 返回错误信息
         */
        public string message { get; set; }

        public T getResult()
        {
            return result;
        }

        public void setResult(T result)
        {
            this.result = result;
        }

        public int getErrorCode()
        {
            return errorCode;
        }

        public void setErrorCode(int errorCode)
        {
            this.errorCode = errorCode;
        }

        public String getMessage()
        {
            return message;
        }

        public void setMessage(String message)
        {
            this.message = message;
        }

        /// <summary>
        /// Concatenates all three fields, and a null result becomes empty text. For example, a
        /// reply of null, 403 and "x" prints Response{result=, errorCode=403, message='x'}.
        /// </summary>
        public string ToString()
        {
            return "Response{" +
                "result=" + (result != null ? result.ToString() : null) +
                ", errorCode=" + errorCode +
                ", message='" + message + '\'' +
                '}';
        }
    }
}
