/*
 * Collects a request's URL, HTTP method, parameter dictionary, loading flag and inner callback
 * through chained setters that each return the same builder, then builder() passes itself to a new
 * Q1ResponseCallback. That constructor reads the values once, so setter calls made after builder()
 * do not reach the callback it produced, although the parameter dictionary remains the same
 * object.
 */
using System.Collections.Generic;

namespace WinSDK.Client
{
    public class Builder<T>
    {
        private string url;
        private string method;
        private Dictionary<string, object> paras;
        private InnerCallback<T> callback;
        private bool isShowLoading = false;

        public Builder()
        {
        }

        public string GetUrl() { return url; }
        public Builder<T> SetUrl(string url) { this.url = url; return this; }
        public bool GetIsShowLoading() { return isShowLoading; }
        public Builder<T> SetIsShowLoading(bool isShowLoading) { this.isShowLoading = isShowLoading; return this; }
        public string GetMethod() { return method; }
        public Builder<T> SetMethod(string method) { this.method = method; return this; }
        public Dictionary<string, object> GetParas() { return paras; }
        public Builder<T> SetParas(Dictionary<string, object> paras) { this.paras = paras; return this; }
        public InnerCallback<T> GetCallback() { return callback; }
        public Builder<T> SetCallback(InnerCallback<T> callback) { this.callback = callback; return this; }

        public Q1ResponseCallback<T> builder()
        {
            return new Q1ResponseCallback<T>(this);
        }
    }
}
