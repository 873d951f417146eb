/*
 * Sends one HTTP request and returns what happened as a NetworkResponse rather than an exception.
 * NetworkRequestAsync picks the client, AddHeaders attaches basic-auth and custom headers, and a
 * body is attached for POST, PUT and DELETE. ParseResponseMessageAsync reads the reply, and
 * ParseDatapowerErrorMessageIfDetected can turn a 2xx body that carries an error message into a
 * failure. Caught exceptions are classified as SSL trust failures where possible, and PinHelper is
 * asked whether expired pins caused them. LogRequest runs in a finally block after every call; the
 * two certificate extensions supply DNS names to PinHelper's leaf lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraroNix.Extensions;
using BraroNix.Logging;

namespace BraroNix.Network
{
    /// <summary>
    /// Sends JSON requests with optional basic-auth headers, turns replies into NetworkResponse and
    /// logs each call according to BraroNixConfiguration flags.
    /// </summary>
    internal static class NetworkHelper
    {
        /// <summary>
        /// Send and parse failures come back in NetworkResponse.Exception instead of being thrown;
        /// when no reply arrived, IsSuccess stays false and StatusCode 0. Without customHttpClient
        /// the shared Network.DefaultHttpClient is used.
        /// </summary>
        internal static async Task<NetworkResponse<T>> NetworkRequestAsync<T>(HttpMethod httpMethod, string url, object body, string appAuthorizationUsernameAndPassword = null, string authorizationUsernameAndPassword = null, IDictionary<string, string> headers = null, HttpClient customHttpClient = null, JsonSerializerSettings jsonSerializerSettings = null)
        {
            // Declared outside the try so the finally block can log whatever was gathered before a
            // failure.
            NetworkResponse<T> networkResponse = null;
            string contentAsJson = string.Empty;
            string responseBody = string.Empty;
            HttpRequestHeaders requestHeaders = null;
            HttpResponseHeaders responseHeaders = null;
            try
            {
                var client = customHttpClient ?? Network.DefaultHttpClient;
                var request = new HttpRequestMessage(httpMethod, url);
                AddHeaders(request, appAuthorizationUsernameAndPassword, authorizationUsernameAndPassword, headers);
                // Only these three methods get a body; for GET and others, body is ignored and
                // nothing is logged as request content.
                if (httpMethod == HttpMethod.Post || httpMethod == HttpMethod.Put || httpMethod == HttpMethod.Delete)
                {
                    // A string body is sent exactly as given, and StringContent then labels it
                    // text/plain with UTF-8. Any other object is serialized to JSON, and a null
                    // body becomes empty application/json content.
                    if (body?.GetType() == typeof(string))
                    {
                        request.Content = new StringContent((string)body);
                        contentAsJson = (string)body;
                    }
                    else
                    {
                        // The sent text is also kept in contentAsJson so LogRequest can print it.
                        string content = body != null ? JsonConvert.SerializeObject(body) : string.Empty;
                        request.Content = new StringContent(content, Encoding.UTF8, "application/json");
                        contentAsJson = content;
                    }
                }
                var result = await client.SendAsync(request);
                // Captured only after a send that returned, so the log shows no headers when
                // sending failed.
                requestHeaders = request.Headers;
                responseHeaders = result.Headers;
                networkResponse = await ParseResponseMessageAsync<T>(result, jsonSerializerSettings);
                // The raw body is copied for logging only when response details are enabled;
                // otherwise responseBody stays empty and LogRequest skips it.
                if (BraroNix.Configuration.LogHttpResponseDetails)
                {
                    responseBody = networkResponse.RawResult;
                }
                request = null;
            }
            catch(Exception ex)
            {
                // Keeps an already parsed response if the failure came after
                // ParseResponseMessageAsync, otherwise creates an empty one so the caller and
                // LogRequest get a response object.
                networkResponse = networkResponse ?? new NetworkResponse<T>();
                networkResponse.Exception = ex;
                // Trust failures are recognised by text: an inner exception message containing
                // TrustFailure, or an exception whose type name is SSLPeerUnverifiedException,
                // matched by name only.
                networkResponse.IsSSLFailure = ex?.InnerException?.Message?.Contains("TrustFailure") == true || (ex?.GetType()?.Name == "SSLPeerUnverifiedException");
                if (networkResponse.IsSSLFailure)
                {
                    // Tells the caller whether the pin entry for the URL's host had already
                    // expired, using the same entry lookup as certificate validation.
                    networkResponse.IsSSLFailureBecauseOfExpiredPins = PinHelper.PinsAreExpired(BraroNix.ActivePins, url);
                }
            }
            finally
            {
                // Runs on success and failure alike, so each call produces at least the summary
                // log line.
                LogRequest(httpMethod, url, networkResponse, requestHeaders, responseHeaders, contentAsJson, responseBody);
            }
            return networkResponse;
        }

        /// <summary>
        /// Reads the DNS name from the certificate subject (false selects subject, not issuer)
        /// through a disposed X509Certificate2 copy; PinHelper compares it to the host, also as a
        /// wildcard pattern.
        /// </summary>
        internal static string GetSubjectName(this X509Certificate cert)
        {
            if (cert == null)
            {
                throw new ArgumentNullException(nameof(cert));
            }
            using (var cert2 = new X509Certificate2(cert))
            {
                return cert2.GetNameInfo(X509NameType.DnsName, false);
            }
        }

        /// <summary>
        /// Returns the names from the first extension whose friendly name is Subject Alternative
        /// Name, or an empty list if there is none. The formatted text is split on ', ' and 'DNS
        /// Name=' with empty entries dropped, so 'DNS Name=a.com, DNS Name=b.com' yields 'a.com'
        /// and 'b.com'.
        /// </summary>
        internal static IEnumerable<string> GetSubjectAlternativeNames(this X509Certificate cert)
        {
            if (cert == null)
            {
                throw new ArgumentNullException(nameof(cert));
            }
            using (var cert2 = new X509Certificate2(cert))
            {
                foreach (var ext in cert2.Extensions)
                {
                    var asnExt = new System.Security.Cryptography.AsnEncodedData(ext.Oid, ext.RawData);
                    if (string.Equals(ext.Oid.FriendlyName, "Subject Alternative Name", StringComparison.InvariantCulture))
                    {
                        return asnExt.Format(false).Split(new[] { ", ", "DNS Name=" }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
                return new List<string>();
            }
        }

        /// <summary>
        /// Each credential string is UTF-8 encoded, then Base64 encoded and prefixed with 'Basic ',
        /// so 'u:p' becomes 'Basic dTpw'; null or empty credentials add no header. Custom headers
        /// are added afterwards without validation, and Accept: application/json is added on every
        /// request.
        /// </summary>
        private static void AddHeaders(HttpRequestMessage request, string appAuthorizationUsernameAndPassword, string authorizationUsernameAndPassword, IDictionary<string, string> headers)
        {
            if (!string.IsNullOrEmpty(appAuthorizationUsernameAndPassword))
            {
                var appAuthorization = Convert.ToBase64String(Encoding.UTF8.GetBytes(appAuthorizationUsernameAndPassword));
                var appAuthorizationValue = "Basic " + appAuthorization;
                request.Headers.TryAddWithoutValidation("AppAuthorization", appAuthorizationValue);
            }
            if (!string.IsNullOrEmpty(authorizationUsernameAndPassword))
            {
                var authorization = Convert.ToBase64String(Encoding.UTF8.GetBytes(authorizationUsernameAndPassword));
                var authorizationValue = "Basic " + authorization;
                request.Headers.TryAddWithoutValidation("Authorization", authorizationValue);
            }
            if (headers == null)
            {
                headers = new Dictionary<string, string>();
            }
            foreach (var header in headers)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// A null message yields a default response with IsSuccess false and StatusCode 0.
        /// </summary>
        private static async Task<NetworkResponse<T>> ParseResponseMessageAsync<T>(HttpResponseMessage httpResponseMessage, JsonSerializerSettings jsonSerializerSettings = null)
        {
            var networkResponse = new NetworkResponse<T>();
            if (httpResponseMessage == null)
            {
                return networkResponse;
            }
            try
            {
                networkResponse.RawResult = httpResponseMessage.Content != null ? await httpResponseMessage.Content.ReadAsStringAsync() : string.Empty;
                networkResponse.StatusCode = (int)httpResponseMessage?.StatusCode;
                var contentType = httpResponseMessage.Content.Headers.ContentType?.MediaType;
                // Runs before the success check because it may set ErrorMessage or rewrite
                // StatusCode for replies that report an error inside a 2xx body.
                ParseDatapowerErrorMessageIfDetected(networkResponse, contentType);

                // Success needs both a 2xx status and no ErrorMessage; status 200 with body
                // {"message":"invalid x-api-key"} gets ErrorMessage set above and stays
                // unsuccessful.
                if (String.IsNullOrEmpty(networkResponse.ErrorMessage) && networkResponse.StatusCode >= 200 && networkResponse.StatusCode <= 299)
                {
                    networkResponse.IsSuccess = true;
                    // For T of string the raw body is returned unchanged instead of being parsed
                    // as JSON.
                    if (typeof(T) == typeof(string))
                    {
                        networkResponse.Result = (T)Convert.ChangeType(networkResponse.RawResult, typeof(T));
                    }
                    else
                    {
                        // IsSuccess is already true here, so a deserialization exception leaves
                        // IsSuccess true with Exception set by the catch below.
                        networkResponse.Result = jsonSerializerSettings != null ? 
                            JsonConvert.DeserializeObject<T>(networkResponse.RawResult, jsonSerializerSettings) :
                            JsonConvert.DeserializeObject<T>(networkResponse.RawResult);
                    }
                }
            }
            catch (Exception ex)
            {
                networkResponse.Exception = ex;
            }
            return networkResponse;
        }

        /// <summary>
        /// Reads the body as a flat JSON object of string values and acts only when it has a
        /// message key plus one of the exact key sets below; other shapes, and an empty body that
        /// deserializes to null, change nothing.
        /// </summary>
        private static void ParseDatapowerErrorMessageIfDetected<T>(NetworkResponse<T> networkResponse, string contentType)
        {
            // Datapower special handling: When a rule fires Datapower sometimes sets HTTP code 200 and the message in the body instead of setting the correct HTTP code
            // Detect those cases and set failure properly

            // statusCode 200
            // {
            //   "message":"invalid x-api-key"
            // }

            // statusCode 200
            // {
            //   "message":"rule fired with no http actions",
            //   "faultCode":"4001",
            //   "faultString":"Request failed due to Stylesheet rule failure."
            // }

            // statusCode 299
            // {
            //   "message":"mq call error",
            //   "code":"14499",
            //   "reason":"MQ error"
            // }

            // statusCode 299
            // {
            //   "message":"Service Unavailable",
            //   "exceptionMessage":"Handshake status 500 Internal Server Error"
            // }

            // Special handling when Datapower complains about an unknown URL
            // Not via the given DatapowerReply, but using the actual HTML; set 404 status code as well (and not a 299)
            // statusCode 200
            // <html><head><title>404 Not Found</title></head><body>

            try
            {
                var jsonData = JsonConvert.DeserializeObject<IDictionary<string, string>>(networkResponse.RawResult);
                if (jsonData != null && jsonData.TryGetValue("message", out string message))
                {
                    if (jsonData.Count == 1)
                    {
                        networkResponse.IsSuccess = false;
                        networkResponse.ErrorMessage = message;
                    }
                    else if (jsonData.Count == 2 && jsonData.TryGetValue("code", out string errorCode))
                    {
                        networkResponse.IsSuccess = false;
                        networkResponse.ErrorMessage = message;
                        // The code replaces the status only for a non-200 reply and only if it
                        // parses as an integer: 299 with code '14499' becomes StatusCode 14499,
                        // while a 200 keeps its status but still fails through ErrorMessage.
                        if (networkResponse.StatusCode != 200 && int.TryParse(errorCode, out int errorCodeInt))
                        {
                            networkResponse.StatusCode = errorCodeInt;
                        }
                    }
                    else if (jsonData.Count == 3 && jsonData.TryGetValue("faultCode", out _) && jsonData.TryGetValue("faultString", out _))
                    {
                        networkResponse.IsSuccess = false;
                        networkResponse.ErrorMessage = message;
                    }
                    else if (jsonData.Count == 2 && jsonData.TryGetValue("exceptionMessage", out string exceptionMessage))
                    {
                        networkResponse.IsSuccess = false;
                        networkResponse.ErrorMessage = message + " - " + exceptionMessage;
                    }
                }
            }
            catch
            {
                // Reached when the body is not such a JSON object, such as HTML; only text/html
                // containing '<title>404' is recognised, and StatusCode 404 then also fails the
                // success check.
                if (contentType == "text/html" && networkResponse.RawResult.Contains("<title>404"))
                {
                    // Case when Datapower complains about an unknown URL
                    networkResponse.StatusCode = 404;
                }
            }
        }

        /// <summary>
        /// The summary line is always logged at Info; header and body sections follow only when
        /// their configuration flag is on and there is something to show. Request header values for
        /// Authorization and AppAuthorization print as '***', and bodies are pretty-printed through
        /// ToReadableJson.
        /// </summary>
        private static void LogRequest<T>(HttpMethod httpMethod, string url, NetworkResponse<T> networkResponse, HttpRequestHeaders requestHeaders, HttpResponseHeaders responseHeaders, string requestBody, string responseBody)
        {
            Logging.Logging.InternalLog(LogLevel.Info, $"Network Request ({httpMethod}). URL: '{url}'. IsSuccess: {networkResponse.IsSuccess}, Status: {networkResponse.StatusCode}");
            if (BraroNix.Configuration.LogHttpRequestHeaders && requestHeaders != null)
            {
                Logging.Logging.InternalLog(LogLevel.Info, "Request Headers:");
                foreach (var header in requestHeaders) 
                {
                    Logging.Logging.InternalLog(LogLevel.Info, header.Key + ": " + (IsAuthorizationHeader(header.Key) ? "***" : string.Join(", ", header.Value)));
                }
            }
            if (BraroNix.Configuration.LogHttpRequestDetails && !string.IsNullOrEmpty(requestBody))
            {
                Logging.Logging.InternalLog(LogLevel.Info, "Request Content:\n " + requestBody.ToReadableJson());
            }
            if (BraroNix.Configuration.LogHttpResponseHeaders && responseHeaders != null)
            {
                Logging.Logging.InternalLog(LogLevel.Info, "Response Headers:");
                foreach (var header in responseHeaders)
                {
                    Logging.Logging.InternalLog(LogLevel.Info, header.Key + ": " + string.Join(", ", header.Value));
                }
            }
            if (BraroNix.Configuration.LogHttpResponseDetails && !string.IsNullOrEmpty(responseBody))
            {
                Logging.Logging.InternalLog(LogLevel.Info, "Response Content:\n " + responseBody.ToReadableJson());
            }
        }

        /// <summary>
        /// Case-insensitive match on the two header names that AddHeaders fills with Basic
        /// credentials.
        /// </summary>
        private static bool IsAuthorizationHeader(string headerName)
        {
            return string.Equals(headerName, "Authorization", StringComparison.OrdinalIgnoreCase) || string.Equals(headerName, "AppAuthorization", StringComparison.OrdinalIgnoreCase);
        }
    }
}
