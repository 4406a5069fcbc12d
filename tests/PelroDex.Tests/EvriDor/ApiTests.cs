/*
 * Runs the HTTP client against a local HttpListener whose reply status and body each test sets,
 * keeping the last request and its body for checks. xUnit builds a new instance for each test, so
 * each test gets its own listener, which Dispose closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using EvriDor;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelroDex.Tests.EvriDor
{
    /// <summary>
    /// The client's error contract, against a listener on the loopback that answers what each
    /// test sets.
    /// </summary>
    public class ApiTests : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string baseUrl;
        /// <summary>
        /// The background loop reads these on each request, so a test sets them before making its
        /// call; by default the reply is 200 with an empty JSON object.
        /// </summary>
        int status = 200;
        string body = "{}";
        /// <summary>
        /// The loop writes these before it answers, so they hold the request once the awaited call
        /// returns.
        /// </summary>
        HttpListenerRequest lastRequest;
        string lastBody;

        public ApiTests()
        {
            baseUrl = "http://127.0.0.1:" + FreePort();
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Closing the listener in Dispose makes GetContextAsync throw, which ends the
                    // loop.
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    lastRequest = ctx.Request;
                    lastBody = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    var bytes = Encoding.UTF8.GetBytes(body);
                    ctx.Response.StatusCode = status;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port. The port is read and then released,
        /// so the caller can bind it, or, as in the unreachable test, leave it with nothing
        /// listening.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public async Task UnreachableServerIsAConnectionError()
        {
            // A fresh free port with no listener, so the call cannot connect.
            var api = new MIVATIXApi { ApiBase = "http://127.0.0.1:" + FreePort() };

            JObject r = await api.ApiCallJsonAsync("/CheckVersion", "GET");

            Assert.True(MIVATIXUtility.IsConnectionErrorApiResult(r));
        }

        [Fact]
        public async Task ServerErrorKeepsItsMessageAsADataError()
        {
            status = 500;
            body = "{\"message\":\"Work order is closed\"}";
            var api = new MIVATIXApi { ApiBase = baseUrl };

            JObject r = await api.ApiCallJsonAsync("/WorkOrderBusinessObjects/WorkOrder", "POST", data: new { a = 1 });

            Assert.True(MIVATIXUtility.IsDataErrorApiResult(r));
            Assert.Equal("Work order is closed", (string)r["message"]);
        }

        [Fact]
        public async Task NonJsonReplyIsAnErrorNotNull()
        {
            body = "<html>oops</html>";
            var api = new MIVATIXApi { ApiBase = baseUrl };

            JObject r = await api.ApiCallJsonAsync("/CheckVersion", "GET");

            Assert.True(MIVATIXUtility.IsDataErrorApiResult(r));
        }

        [Fact]
        public async Task RequestCarriesTokenQueryAndBodyAndDatesStayText()
        {
            // An ISO date in the reply is checked below to stay a string rather than becoming a
            // JSON date token.
            body = "{\"NewDataSet\":{\"f_wo\":[{\"wo_date\":\"2024-01-05T14:30:00Z\"}]}}";
            var api = new MIVATIXApi { ApiBase = baseUrl + "/", AuthToken = "tok" };

            // The endpoint carries its own query string, which must end up in the query while the
            // path stays clean; the skip parameter is null and must be left out.
            JObject r = await api.ApiCallJsonAsync("/Execute/PullRequiredPartsForWO?pk=42", "POST",
                data: new Dictionary<string, object> { ["x"] = "1" },
                query_params: new NullSafeDict<string, string> { ["wo_completionDate|gte"] = "1/2/2024", ["skip"] = null });

            Assert.Equal(JTokenType.String, r["NewDataSet"]["f_wo"][0]["wo_date"].Type);
            Assert.Equal("/Execute/PullRequiredPartsForWO", lastRequest.Url.AbsolutePath);
            Assert.Equal("42", lastRequest.QueryString["pk"]);
            Assert.Equal("1/2/2024", lastRequest.QueryString["wo_completionDate|gte"]);
            Assert.Null(lastRequest.QueryString["skip"]);
            Assert.Equal("Bearer tok", lastRequest.Headers["Authorization"]);
            Assert.Equal("{\"x\":\"1\"}", lastBody);
        }

        [Fact]
        public async Task LoginSendsFormFields()
        {
            body = "{\"status\":\"ok\"}";
            var api = new MIVATIXApi { ApiBase = baseUrl };

            await api.ApiCallJsonAsync("/webservice/Mobilelogin.svc/Authenticate", "POST", null, null,
                new Dictionary<string, string> { ["username"] = "tech one", ["password"] = "p&w" });

            // The form fields are URL-encoded, a space as %20 and the ampersand as %26, and with
            // no token set no Authorization header is sent.
            Assert.StartsWith("application/x-www-form-urlencoded", lastRequest.ContentType);
            Assert.Equal("username=tech%20one&password=p%26w", lastBody);
            Assert.Null(lastRequest.Headers["Authorization"]);
        }
    }
}
