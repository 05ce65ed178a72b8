/*
 * Wraps HttpWebRequest in callback-style GET, POST and PATCH calls. Every public overload funnels
 * into the private five-argument request. That method serializes paras to JSON, sets a 10-second
 * timeout and a JSON content type, and adds the headers. It writes the body for non-GET methods,
 * reads the reply synchronously on the calling thread and deserializes it into Response<T>. A
 * WebException goes to onFailure; any other exception propagates to the caller with no callback.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace WinSDK.Common.Def.Utils
{
	public static class HttpUtils
	{


		/// <summary>
		/// Returns true when there are no policy errors. Otherwise it rebuilds the chain with
		/// online whole-chain revocation checking, once per status entry other than
		/// RevocationStatusUnknown, and returns false on the first failed build. An empty
		/// ChainStatus yields true. A certificate that is not an X509Certificate2 makes the cast
		/// throw.
		/// </summary>
		public static bool MyRemoteCertificateValidationCallback(Object sender, X509Certificate certificate,
																 X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			bool isOk = true;
			if (sslPolicyErrors != SslPolicyErrors.None)
			{
				for (int i = 0; i < chain.ChainStatus.Length; i++)
				{
					if (chain.ChainStatus[i].Status == X509ChainStatusFlags.RevocationStatusUnknown)
					{
						continue;
					}
					chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
					chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
					chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
					chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllFlags;
					bool chainIsValid = chain.Build((X509Certificate2)certificate);
					if (!chainIsValid)
					{
						isOk = false;
						break;
					}
				}
			}
			return isOk;
		}

		public static void get<T>(string url, Dictionary<string, object> paras, ResponseCallback<T> callback)
		{
			HttpUtils.get<T>(url, paras, null, callback);
		}

		public static void get<T>(string url, Dictionary<string, object> paras, Dictionary<string, object> headers, ResponseCallback<T> callback)
		{
			// For GET no body is written and paras are not added to the URL, so query values must
			// already be in url.
			HttpUtils.request<T>("GET", url, paras, headers, callback);
		}

		public static void post<T>(string url, Dictionary<string, object> paras, ResponseCallback<T> callback)
		{
			HttpUtils.post<T>(url, paras, null, callback);
		}

		public static void post<T>(string url, Dictionary<string, object> paras, Dictionary<string, object> headers, ResponseCallback<T> callback)
		{
			HttpUtils.request<T>("POST", url, paras, headers, callback);
		}

		public static void postJson<T>(string url, Dictionary<string, object> paras, ResponseCallback<T> callback)
		{
			HttpUtils.postJson<T>(url, paras, null, callback);
		}

		public static void postJson<T>(string url, Dictionary<string, object> paras, Dictionary<string, object> headers, ResponseCallback<T> callback)
		{
			// Identical to post, since request always sends a JSON body with an application/json
			// content type.
			HttpUtils.request<T>("POST", url, paras, headers, callback);
		}

		public static void patch<T>(string url, Dictionary<string, object> paras, ResponseCallback<T> callback)
		{
			HttpUtils.patch<T>(url, paras, null, callback);
		}

		public static void patch<T>(string url, Dictionary<string, object> paras, Dictionary<string, object> headers, ResponseCallback<T> callback)
		{
			HttpUtils.request<T>("PATCH", url, paras, headers, callback);
		}

		public static void patchJson<T>(string url, Dictionary<string, object> paras, ResponseCallback<T> callback)
		{
			HttpUtils.patchJson<T>(url, paras, null, callback);
		}

		public static void patchJson<T>(string url, Dictionary<string, object> paras, Dictionary<string, object> headers, ResponseCallback<T> callback)
		{
			// Identical to patch, for the same reason postJson matches post.
			HttpUtils.request<T>("PATCH", url, paras, headers, callback);
		}

		private static void request<T>(string method, string url, Dictionary<string, object> paras, ResponseCallback<T> callback)
		{
			HttpUtils.request<T>(method, url, paras, null, callback);
		}

		private static void request<T>(string method, string url, Dictionary<string, object> paras, Dictionary<string, object> headers, ResponseCallback<T> callback)
		{
			HttpWebResponse httpWebResponse;
			try
			{
				TRACE.DebugLog("Start Request! " + url);
				string text = JsonUtils.ObjectToJson<Dictionary<string, object>>(paras);
				// Dictionary.ToString gives the type name, not the entries, so this logs no
				// parameter values.
				TRACE.DebugLog("paras: " + ((paras == null) ? null : paras.ToString()));
				string text2 = JsonUtils.ObjectToJson<Dictionary<string, object>>(headers);
				TRACE.DebugLog("headers: " + ((headers == null) ? null : headers.ToString()));
				HttpWebRequest httpWebRequest = null;
				if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
				{
					// The callback is assigned process-wide and stays after this call, so every
					// later HTTPS connection accepts only certificates with no policy errors.
					ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(HttpUtils.CheckValidationResult);
					httpWebRequest = (WebRequest.Create(url) as HttpWebRequest);
					httpWebRequest.ProtocolVersion = HttpVersion.Version11;
				}
				else
				{
					httpWebRequest = (WebRequest.Create(url) as HttpWebRequest);
				}
				httpWebRequest.Method = method;
				// 10000 ms applies to GetRequestStream and GetResponse; on expiry the WebException
				// has no Response, so onFailure gets -1.
				httpWebRequest.Timeout = 10000;
				httpWebRequest.ContentType = "application/json";
				if (headers != null && headers.Count > 0)
				{
					foreach (KeyValuePair<string, object> keyValuePair in headers)
					{
						// WebHeaderCollection throws ArgumentException for restricted names such
						// as Content-Type, and a null value throws; neither is a WebException, so
						// no callback runs.
						httpWebRequest.Headers.Add(keyValuePair.Key, keyValuePair.Value.ToString());
					}
				}
				// The comparison is case-sensitive, so "get" would take the body-writing path;
				// every overload here passes uppercase.
				if (paras != null && !method.Equals("GET"))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(text);
					// ContentLength counts UTF-8 bytes, not characters: {"a":"中"} is 10 characters
					// but 12 bytes.
					httpWebRequest.ContentLength = (long)bytes.Length;
					using (Stream requestStream = httpWebRequest.GetRequestStream())
					{
						requestStream.Write(bytes, 0, bytes.Length);
					}
				}
				// GetResponse throws WebException for non-success statuses, so only successful
				// replies reach the code below.
				httpWebResponse = (httpWebRequest.GetResponse() as HttpWebResponse);
				string text3;
				using (httpWebResponse)
				using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
				{
					text3 = streamReader.ReadToEnd();
				}
				Response<T> response = JsonUtils.JsonToObject<Response<T>>(text3);
				if (text3 != null)
				{
					TRACE.DebugLog(method + " Response:=" + JsonUtils.ConvertJsonString(text3));
				}
				else
				{
					TRACE.DebugLog(method + " Response=null");
				}
				// An exception thrown inside onSuccess propagates out of request rather than
				// reaching onFailure.
				callback.onSuccess(response);
			}
			catch (WebException ex)
			{
				// When the server answers with an error status, its body is read here. A body that
				// parses to a Response gives its code and message to onFailure; without one, onFailure
				// gets the HTTP status, or -1 when nothing answered (a timeout, an unreachable host).
				bool answered = false;
				WebResponse response2 = ex.Response;
				if (response2 != null)
				{
					string text4 = new StreamReader(response2.GetResponseStream()).ReadToEnd();
					if (!string.IsNullOrEmpty(text4))
					{
						Response<T> response3 = null;
						try
						{
							response3 = JsonUtils.JsonToObject<Response<T>>(text4);
						}
						catch (JsonException)
						{
						}
						if (text4 != null)
						{
							TRACE.DebugLog(method + " Response:=" + text4);
						}
						else
						{
							TRACE.DebugLog(method + " Response=null");
						}
						if (response3 != null)
						{
							callback.onFailure(response3.getErrorCode(), response3.getMessage());
							answered = true;
						}
					}
				}
				if (!answered)
				{
					// For example, a 500 with an unparsable body gives 500; a null or non-HTTP
					// response gives -1.
					callback.onFailure(response2 is HttpWebResponse http ? (int)http.StatusCode : -1, ex.Message);
				}
				TRACE.DebugLog("Send" + method + " Response" + ex.Message);
				TRACE.DebugLog("Send" + method + " Response" + ex.StackTrace);
				TRACE.ErrorLn("httpWebResponse:" + ex.Message);
				TRACE.ErrorLn("httpWebResponse:" + ex.StackTrace);
			}
			// Logged after both success and WebException, but skipped when any other exception
			// escapes.
			TRACE.DebugLog("End Request!");
		}

		/// <summary>
		/// Any name mismatch, chain error or missing certificate makes the connection fail, so
		/// GetResponse throws and onFailure runs.
		/// </summary>
		private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}
	}
}
