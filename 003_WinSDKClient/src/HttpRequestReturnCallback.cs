/*
 * Turns a request result into an event-engine notification. The constructor's event and source
 * codes are sent with type 1 and the response on success, or with type 2 and a response holding
 * only the error code and message on failure.
 */
using WinSDK.Common.Def;

namespace WinSDK.Client
{
    public class HttpRequestReturnCallback<T> : InnerCallback<T>
    {
        private readonly int _eventCode;
        private readonly int _sourceCode;
        private readonly int _sourceSuccessType = 1;
        private readonly int _sourceFailType = 2;
        public HttpRequestReturnCallback(int eventCode, int sourceCode)
        {
            this._eventCode = eventCode;
            this._sourceCode = sourceCode;
        }

        public void onSuccess(Response<T> data)
        {
            // The codes are cast to ushort and byte, so in an unchecked context out-of-range
            // values are truncated; for example, a source code of 300 is sent as 44.
            IOC.GetService<IEventEngine>().FireExecute((ushort)_eventCode, ((byte)_sourceCode), ((uint)this._sourceSuccessType), (object)data);
        }
        public void onFailure(int errorCode, string msg)
        {
            // Failures are sent as a response of the same type, carrying only the error code and
            // message.
            Response<T> res = new Response<T>();
            res.setErrorCode(errorCode);
            res.setMessage(msg);
            IOC.GetService<IEventEngine>().FireExecute((ushort)_eventCode, ((byte)_sourceCode), ((uint)this._sourceFailType), (object)res);
        }
    }
}
