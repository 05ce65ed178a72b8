using System;
using System.IO;
using System.Net;
using System.Threading;
using calrivio.FileSystem;

namespace calrivio
{
	/// <summary>
	/// Request methods. The callers name GET four ways; all four are the one value.
	/// </summary>
	public enum EMHTTP_METHOD
	{
		HTTP_GET = 0,
		HTTP_METHOD_GET = HTTP_GET,
		EMHTTP_GET = HTTP_GET,
		DLHM_GET = HTTP_GET,
	}

	/// <summary>
	/// Receiver of one request's results. CHttp calls it on the thread that pumps
	/// CallbackDispatcher: the body comes in chunks through OnDataStream, then whole through
	/// OnResponse; a redirect goes to OnLocation, and an HTTP status outside 2xx or a transport
	/// error to OnError.
	/// </summary>
	public interface HTTP_Response_Handler
	{
		void OnResponse(byte[] pContent, uint dwLen, string url);
		/// <summary>
		/// dwError is the HTTP status (400-599...) or, when no reply came, the WebExceptionStatus
		/// value (6 = the request was cancelled).
		/// </summary>
		void OnError(uint dwError, string url);
		void OnLocation(string new_url, string url);
		/// <summary>
		/// fProgress is the share of the body received so far (0 to 1; 0 when the length is not
		/// known). Returning false stops the request: nothing more reaches the handler.
		/// </summary>
		bool OnDataStream(byte[] pData, uint dwLen, float fProgress, string url);
		EMHTTP_METHOD GetCurrentHttpMethod();
	}

	/// <summary>
	/// Asynchronous HTTP client over HttpWebRequest. Each request runs on a pool thread; its
	/// results are queued on CallbackDispatcher and reach the handler when the host calls
	/// CallbackDispatcher.DispatchCallback, the same pump that delivers the async file results.
	/// </summary>
	public class CHttp : Singleton<CHttp>
	{
		private const int HTTP_READ_SIZE = 64 * 1024;

		public bool Create()
		{
			return true;
		}

		/// <summary>
		/// Starts the request and returns at once; false when the URL can't be requested.
		/// nRangeBegin asks for the body from that offset on (a Range request); a server that
		/// answers with the whole body has the first nRangeBegin bytes skipped. Without bKeepBody,
		/// for a handler that takes the body from OnDataStream, OnResponse is given no content.
		/// </summary>
		public bool Request(EMHTTP_METHOD method, string url, HTTP_Response_Handler handler, ulong nRangeBegin = 0, bool bKeepBody = true)
		{
			if (string.IsNullOrEmpty(url) || handler == null)
				return false;

			HttpWebRequest request;
			try
			{
				request = WebRequest.Create(url) as HttpWebRequest;
			}
			catch (Exception ex)
			{
				TRACE.ErrorLn("CHttp Request " + url + ": " + ex.Message);
				return false;
			}
			if (request == null)
				return false;

			request.Method = "GET";
			request.AllowAutoRedirect = false;
			if (nRangeBegin > 0)
				request.AddRange((long)nRangeBegin);

			CHttpRequest req = new CHttpRequest(handler, url);
			ThreadPool.QueueUserWorkItem(delegate { Transfer(request, req, nRangeBegin, bKeepBody); });
			return true;
		}

		private void Transfer(HttpWebRequest request, CHttpRequest req, ulong nRangeBegin, bool bKeepBody)
		{
			HttpWebResponse response = null;
			try
			{
				try
				{
					response = (HttpWebResponse)request.GetResponse();
				}
				catch (WebException ex)
				{
					response = ex.Response as HttpWebResponse;
					if (response == null)
						throw;
				}

				int code = (int)response.StatusCode;
				string location = response.Headers["Location"];
				if (code >= 300 && code < 400 && !string.IsNullOrEmpty(location))
				{
					Post(req, CHttpRequest.LOCATION, new Uri(request.RequestUri, location).AbsoluteUri, null, 0, 0, 0);
					return;
				}
				if (code < 200 || code >= 300)
				{
					Post(req, CHttpRequest.ERROR, null, null, 0, 0, (uint)code);
					return;
				}

				// A server that ignored the Range header sends the whole body.
				long skip = (nRangeBegin > 0 && response.StatusCode != HttpStatusCode.PartialContent) ? (long)nRangeBegin : 0;
				long total = response.ContentLength > 0 ? response.ContentLength - skip : -1;
				long received = 0;
				MemoryStream whole = bKeepBody ? new MemoryStream() : null;
				byte[] buff = new byte[HTTP_READ_SIZE];
				using (Stream body = response.GetResponseStream())
				{
					int n;
					while ((n = body.Read(buff, 0, buff.Length)) > 0)
					{
						int start = 0;
						if (skip > 0)
						{
							start = (int)Math.Min(skip, n);
							skip -= start;
						}
						if (start == n)
							continue;
						if (req.m_bStop)
							return;

						byte[] chunk = new byte[n - start];
						Buffer.BlockCopy(buff, start, chunk, 0, chunk.Length);
						whole?.Write(chunk, 0, chunk.Length);
						received += chunk.Length;
						Post(req, CHttpRequest.DATA, null, chunk, (uint)chunk.Length, total > 0 ? (float)received / total : 0.0f, 0);
					}
				}
				Post(req, CHttpRequest.RESPONSE, null, whole?.ToArray(), (uint)(whole?.Length ?? 0), 1.0f, 0);
			}
			catch (WebException ex)
			{
				Post(req, CHttpRequest.ERROR, null, null, 0, 0, (uint)ex.Status);
			}
			catch (Exception ex)
			{
				TRACE.ErrorLn("CHttp " + req.m_strUrl + ": " + ex.Message);
				Post(req, CHttpRequest.ERROR, null, null, 0, 0, (uint)WebExceptionStatus.ReceiveFailure);
			}
			finally
			{
				if (response != null)
					response.Close();
			}
		}

		private static void Post(CHttpRequest req, int type, string strNewUrl, byte[] data, uint len, float progress, uint error)
		{
			Singleton<CallbackDispatcher>.Instance.RequestCallback(new CHttpCallback(req, type, strNewUrl, data, len, progress, error));
		}

		/// <summary>
		/// One request in flight: its handler, its URL and whether the handler stopped it.
		/// </summary>
		private class CHttpRequest
		{
			public const int DATA = 0;
			public const int RESPONSE = 1;
			public const int ERROR = 2;
			public const int LOCATION = 3;

			public HTTP_Response_Handler m_pHandler;
			public string m_strUrl;
			public volatile bool m_bStop;

			public CHttpRequest(HTTP_Response_Handler handler, string url)
			{
				m_pHandler = handler;
				m_strUrl = url;
			}
		}

		/// <summary>
		/// One result of a request, handed to its handler when CallbackDispatcher runs it.
		/// </summary>
		private class CHttpCallback : CallbackObject
		{
			private CHttpRequest m_pRequest;
			private int m_nType;
			private string m_strNewUrl;
			private byte[] m_pData;
			private uint m_dwLen;
			private float m_fProgress;
			private uint m_dwError;

			public CHttpCallback(CHttpRequest req, int type, string strNewUrl, byte[] data, uint len, float progress, uint error)
			{
				m_pRequest = req;
				m_nType = type;
				m_strNewUrl = strNewUrl;
				m_pData = data;
				m_dwLen = len;
				m_fProgress = progress;
				m_dwError = error;
			}

			public void Run()
			{
				if (m_pRequest == null || m_pRequest.m_bStop)
					return;

				HTTP_Response_Handler handler = m_pRequest.m_pHandler;
				string url = m_pRequest.m_strUrl;
				switch (m_nType)
				{
				case CHttpRequest.DATA:
					if (!handler.OnDataStream(m_pData, m_dwLen, m_fProgress, url))
						m_pRequest.m_bStop = true;
					break;
				case CHttpRequest.RESPONSE:
					handler.OnResponse(m_pData, m_dwLen, url);
					break;
				case CHttpRequest.ERROR:
					handler.OnError(m_dwError, url);
					break;
				case CHttpRequest.LOCATION:
					handler.OnLocation(m_strNewUrl, url);
					break;
				}
			}

			public void Release()
			{
				m_pRequest = null;
				m_pData = null;
			}
		}
	}
}
