using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ExileNET.Enums;
using ExileNET.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace ExileNET.Networking
{
    /// <summary>
    /// Holds the outcome of the last Query call. Status, Response and HeaderCollection are written
    /// together when that call finishes.
    /// </summary>
    public class Request
    {
        #region Private Fields

        readonly string url;

        readonly string accessToken;

        readonly string userAgent;

        HttpMethod method = HttpMethod.Get;

        readonly List<string> contentTypes = new List<string>();

        #endregion Private Fields

        #region Constructors

        /// <summary>
        ///     Instantiates a new <see cref="Request" /> class.
        /// </summary>
        public Request(string url)
        {
            this.url = url;
        }

        /// <summary>
        ///     A request to one address that sends the access token (when there is one) and the user
        ///     agent. The address's host comes from the program's configuration.
        /// </summary>
        public Request(string accessToken, string userAgent, string url)
        {
            this.accessToken = accessToken;
            this.userAgent = userAgent;
            this.url = JalbeLio.SiteAddresses.Resolve(url);
            URL = this.url;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        ///     Gets the <see cref="Request" />'s status code.
        /// </summary>
        public int Status { get; internal set; }

        /// <summary>
        ///     Json response from the server.
        /// </summary>
        public string Response { get; internal set; }

        /// <summary>
        ///     Gets the response headers.
        /// </summary>
        public WebHeaderCollection HeaderCollection { get; internal set; }

        public Stream ResponseStream { get; internal set; }

        /// <summary>
        ///     Gets the full URL to the data source with parameters.
        /// </summary>
        public string URL { get; internal set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        ///     Gets a <see cref="T:System.Threading.Tasks.Task`1" /> that holds the status code from a HTTP Get request.
        /// </summary>
        /// <returns>A <see cref="T:System.Threading.Tasks.Task`1" /> that holds the status code.</returns>
        public async Task<int> GetAsync(string url)
        {
            // Appending the current Unix time as "_" gives every call a different URL, so a cache
            // cannot answer a repeated call.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "?_=" + DateTime.Now.GetUnixTimeStamp());
            // Timeouts are in milliseconds: 15 s for the whole request and 10 s to wait for a
            // 100-Continue reply.
            request.Timeout = 15000;
            request.ContinueTimeout = 10000;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)(await request.GetResponseAsync());
            }
            catch (WebException ex)
            {
                // Timeouts are reported as -2.
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    return -2;
                }

                response = (HttpWebResponse)ex.Response;
            }
            catch (Exception ex)
            {
                // Any exception that is not a WebException is reported as -1.
                return -1;
            }

            // The reply's own status; a WebException with no reply is reported as -1.
            using (response)
            {
                return response != null ? (int)response.StatusCode : -1;
            }
        }

        /// <summary>
        ///     Queries information from a websource.
        /// </summary>
        /// <param name="url">Full URL of the source without parameters but with querystring variables.</param>
        public async Task Query(string url, WebHeaderCollection collection = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Accept = "application/json";
            // A GET sends no body.
            request.ContentLength = 0;
            // The caller's headers are added only when there is at least one. The POST overload
            // also applies an empty collection.
            if (collection != null && collection.Count > 0)
            {
                request.Headers.Add(collection);
            }
            ApplyHeaders(request);

            // On failure Response stays empty, because an error body is never read.
            var responseStatus = 0;
            WebHeaderCollection responseHeaderCollection;
            var responseString = "";
            try
            {
                var response = (HttpWebResponse)(await request.GetResponseAsync());
                responseStatus = (int)response.StatusCode;
                responseHeaderCollection = response.Headers;
                // A null stream throws ArgumentException, which is not caught here. The caller
                // gets the exception and the properties keep their previous values.
                using (var resStream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(resStream ?? throw new ArgumentException("resStream")))
                {
                    responseString = await reader.ReadToEndAsync();
                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    // A timeout has no response, so empty headers are stored instead of null.
                    responseStatus = (int)RequestStatusCode.ResourceTimedOut;
                    responseHeaderCollection = new WebHeaderCollection();
                }
                else
                {
                    var response = (HttpWebResponse)ex.Response;
                    // The HTTP code is kept only if ContentLength is above zero; otherwise the
                    // status is -3. ContentLength is -1 when no length is sent, so that also gives
                    // -3. With no response the status is -1 and the headers are null.
                    responseStatus = ex.Response != null ? ex.Response.ContentLength > 0 ? (int)response.StatusCode : -3 : -1;
                    responseHeaderCollection = ex.Response?.Headers;
                    ex.Response?.Close();
                }
            }

            // These are assigned only after the request completes.
            Status = responseStatus;
            Response = responseString;
            HeaderCollection = responseHeaderCollection;
        }

        /// <summary>
        ///     Queries data from a source.
        /// </summary>
        /// <inheritdoc cref="Query(string, WebHeaderCollection)" />
        /// <param name="data">The data payload.</param>
        public async Task Query(string url, IDictionary<string, string> data, WebHeaderCollection collection = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Accept = "application/json";
            if (collection != null)
            {
                request.Headers.Add(collection);
            }
            ApplyHeaders(request);

            var parameters = data.ToFormURLEncoded();
            // Disposing the writer closes the request stream, which must happen before
            // GetResponseAsync. This write runs outside the try, so its WebExceptions, timeouts
            // included, reach the caller.
            using (var writer = new StreamWriter(request.GetRequestStream()))
            {
                await writer.WriteAsync(parameters);
            }

            int responseStatus;
            WebHeaderCollection responseHeaderCollection;
            string responseString = "";
            try
            {
                var response = (HttpWebResponse)(await request.GetResponseAsync());
                responseStatus = (int)response.StatusCode;
                responseHeaderCollection = response.Headers;
                using (var resStream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(resStream ?? throw new ArgumentException("resStream")))
                {
                    responseString = await reader.ReadToEndAsync();
                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    responseStatus = (int)RequestStatusCode.ResourceTimedOut;
                    responseHeaderCollection = new WebHeaderCollection();
                }
                else
                {
                    var response = (HttpWebResponse)ex.Response;
                    // Same mapping as the GET overload.
                    responseStatus = ex.Response != null ? ex.Response.ContentLength > 0 ? (int)response.StatusCode : -3 : -1;
                    responseHeaderCollection = ex.Response?.Headers;
                    ex.Response?.Close();
                }
            }

            Status = responseStatus;
            Response = responseString;
            HeaderCollection = responseHeaderCollection;
        }

        public void SetMethod(HttpMethod method)
        {
            this.method = method;
        }

        /// <summary>
        ///     Adds a content type that the reply may have (the Accept header).
        /// </summary>
        public void AppendContentType(ContentType contentType)
        {
            contentTypes.Add(contentType == ContentType.Json ? "application/json" : "application/x-www-form-urlencoded");
        }

        /// <summary>
        ///     Sends the request with Query and gives the reply's body; a reply that is not a
        ///     success throws a WebException with its status.
        /// </summary>
        public async Task<string> GetResponseAsync()
        {
            if (method == HttpMethod.Post)
            {
                await Query(url, new Dictionary<string, string>());
            }
            else
            {
                await Query(url);
            }
            if (Status < 200 || Status > 299)
            {
                throw new WebException("The request to " + url + " failed with status " + Status + ".");
            }
            return Response;
        }

        public async Task<JObject> GetJsonObjectAsync()
        {
            return JObject.Load(ReaderOf(await GetResponseAsync()));
        }

        public async Task<JArray> GetJsonArrayAsync()
        {
            return JArray.Load(ReaderOf(await GetResponseAsync()));
        }

        /// <summary>
        ///     Reads date strings as the API sent them, not as dates.
        /// </summary>
        static JsonTextReader ReaderOf(string json)
        {
            return new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
        }

        /// <summary>
        ///     The token, user agent and content types of this request.
        /// </summary>
        void ApplyHeaders(HttpWebRequest request)
        {
            if (!string.IsNullOrEmpty(accessToken))
            {
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + accessToken;
            }
            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            if (contentTypes.Count > 0)
            {
                request.Accept = string.Join(", ", contentTypes);
            }
        }

        #endregion Public Methods
    }
}
