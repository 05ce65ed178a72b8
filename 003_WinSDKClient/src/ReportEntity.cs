/*
 * Base report response holding an int code and a message, with get/set pairs and a one-line
 * ToString. The fields are protected, so subclasses can read and assign them directly.
 */
using System;

namespace WinSDK.Client
{
    /**
     * 上报接口基础实体类
     */
    [Serializable]
    public class ReportEntity
    {
        protected int code;

        protected String message;

        public int getCode()
        {
            return code;
        }

        public void setCode(int code)
        {
            this.code = code;
        }

        public String getMessage()
        {
            return message;
        }

        public void setMessage(String message)
        {
            this.message = message;
        }

        public override String ToString()
        {
            // The label printed is BaseRespEntity, not the class name, so search logs for that
            // text. A null message prints as empty quotes.
            return "BaseRespEntity{" +
                    "code=" + code +
                    ", message='" + message + '\'' +
                    '}';
        }
    }
}
