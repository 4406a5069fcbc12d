/*
 * Sends requests to the web service over HttpWebRequest and turns each reply into a JObject.
 * ApiCallJsonAsync calls ApiCallAsync, which builds the URL with BuildUrl, adds the language, the
 * bearer token and an optional JSON or form body, and returns the raw response even for an HTTP
 * error status. ToJObject then parses the body, and Error builds the error object for unreadable
 * bodies and thrown exceptions. ApiBase and AuthToken are plain shared state that every call
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvriDor
{
	/// <summary>
	/// The HTTP client of the web service. Every call carries the sign-in token; a JSON call never
	/// returns null and turns any failure into {"status":"error","message":…,"connectionError":…}.
	/// </summary>
	public class MIVATIXApi
	{
		static MIVATIXApi shared;

		public static MIVATIXApi SharedInstance
		{
			get
			{
				// Created once. The platform handler may supply a subclass, and the plain class is
				// used when there is no handler or it returns null.
				return shared ?? (shared = MIVATIXUtility.PlatformHandler?.GetApiImplementation() ?? new MIVATIXApi());
			}
		}

		public string ApiBase { get; set; }

		public string AuthToken { get; set; }

		public virtual string MIVATIXClientNameCore => "mobileTMAGO";

		public virtual string MIVATIXLangStringPrefix => "mGO";

		/// <summary>
		/// Calls the service and parses its JSON reply, dates left as strings.
		/// </summary>
		public virtual async Task<JObject> ApiCallJsonAsync(string path, string method, object data = null,
			IDictionary<string, string> query_params = null, IDictionary<string, string> post_params = null,
			bool absolute_url = false)
		{
			try
			{
				using (var resp = await ApiCallAsync(path, method, data, query_params, post_params, absolute_url))
				using (var sr = new StreamReader(resp.GetResponseStream()))
				{
					// The status is read even for 4xx and 5xx replies, because ApiCallAsync
					// returns the error response instead of throwing.
					return ToJObject((int)((HttpWebResponse)resp).StatusCode, await sr.ReadToEndAsync());
				}
			}
			catch (IOException e)
			{
				// Network failures reach here as IOException, either converted in ApiCallAsync or
				// thrown while reading the stream, so connectionError is true only for them.
				return Error(e.Message, true);
			}
			catch (Exception e)
			{
				return Error(e.Message, false);
			}
		}

		/// <summary>
		/// Sends the request and hands back the raw response, an HTTP error's too; a transport
		/// failure throws IOException.
		/// </summary>
		public virtual async Task<WebResponse> ApiCallAsync(string path, string method, object data,
			IDictionary<string, string> query_params, IDictionary<string, string> post_params, bool absolute_url)
		{
			var req = (HttpWebRequest)WebRequest.Create(BuildUrl(path, query_params, absolute_url));
			req.Method = method;
			// Service paths ask for JSON; an absolute URL accepts any content type.
			req.Accept = absolute_url ? "*/*" : "application/json";
			req.Headers["Accept-Language"] = CultureInfo.CurrentCulture.Name;
			if (!string.IsNullOrWhiteSpace(AuthToken))
			{
				req.Headers["Authorization"] = "Bearer " + AuthToken;
			}
			byte[] body = null;
			// A JSON body takes precedence: when both data and post_params are given, the form
			// parameters are not sent.
			if (data != null)
			{
				req.ContentType = "application/json; charset=utf-8";
				body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
			}
			else if (post_params != null)
			{
				req.ContentType = "application/x-www-form-urlencoded";
				body = Encoding.UTF8.GetBytes(EncodeParams(post_params));
			}
			try
			{
				if (body != null)
				{
					using (var s = await req.GetRequestStreamAsync())
					{
						await s.WriteAsync(body, 0, body.Length);
					}
				}
				return await req.GetResponseAsync();
			}
			catch (WebException e) when (e.Response != null)
			{
				// HTTP error statuses throw a WebException carrying the response, which is handed
				// back so its body can still be parsed.
				return e.Response;
			}
			catch (WebException e)
			{
				throw new IOException(e.Message, e);
			}
		}

		string BuildUrl(string path, IDictionary<string, string> query_params, bool absolute_url)
		{
			// The trailing slash of ApiBase is trimmed, so paths should begin with "/". For
			// example, ApiBase "srv/api/" and path "/login" give "srv/api/login".
			string url = absolute_url ? path : (ApiBase ?? "").TrimEnd('/') + path;
			string query = query_params == null ? "" : EncodeParams(query_params);
			if (query.Length > 0)
			{
				// "&" is used when the path already carries a query string.
				url += (url.Contains("?") ? "&" : "?") + query;
			}
			return url;
		}

		static string EncodeParams(IDictionary<string, string> prms)
		{
			// Entries with a null value are dropped, and keys and values are percent-escaped:
			// {a:"x y", b:null} gives "a=x%20y".
			return string.Join("&", prms.Where(kv => kv.Value != null)
				.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
		}

		static JObject ToJObject(int status, string text)
		{
			JObject obj = null;
			try
			{
				using (var r = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
				{
					// A body that is valid JSON but not an object, such as an array, gives null
					// here and so becomes an error.
					obj = JToken.ReadFrom(r) as JObject;
				}
			}
			catch (JsonException)
			{
			}
			if (obj == null)
			{
				return Error("Invalid response (HTTP " + status + ")", false);
			}
			// A non-2xx status forces "status" to "error" and keeps the server's own message when
			// there is one. Otherwise the message is, for example, "HTTP 404".
			if (status < 200 || status > 299)
			{
				obj["status"] = "error";
				if (obj["message"] == null)
				{
					obj["message"] = "HTTP " + status;
				}
			}
			return obj;
		}

		static JObject Error(string message, bool connectionError)
		{
			return new JObject { ["status"] = "error", ["message"] = message, ["connectionError"] = connectionError };
		}
	}
}
