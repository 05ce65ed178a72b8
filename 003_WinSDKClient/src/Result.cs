namespace WinSDK.Client
{
    /**
     * 结果实体类
     */
    public class Result
    {
        /**
         * 结果
         */
        protected int mResult;

        /**
         * 消息
         */
        protected string mMessage=null;

        /**
         * 获取结果
         *
         * @return 结果
         */
        public int getResult()
        {
            return mResult;
        }

        /**
         * 设置结果
         *
         * @param result 结果
         */
        public void setResult(int result)
        {
            this.mResult = result;
        }

        /**
         * 获取消息
         * @return 消息
         */
        public string getMessage()
        {
            return mMessage;
        }

        /**
         * 设置消息
         * @param message 消息
         */
        public void setMessage(string message)
        {
            mMessage = message;
        }
    }
}
