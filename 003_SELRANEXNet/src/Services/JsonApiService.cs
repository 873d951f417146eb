/*
 * Sends JSON requests over HTTP for the service classes that derive from it, such as
 * AuthenticationService and EnrollmentService. Every call builds a fresh HttpClient through
 * GetHttpClient, which adds a basic-credentials header, and disposes it when done. Request bodies
 * are serialized with Json.NET and successful responses are parsed from the stream into T by
 * StreamHelper. Failed status codes go to HandleExceptionsInHttpCalls, which logs to analytics and
 * yields null; Post also checks a response header and turns any exception into default(T), while
 * Get, Update and Delete let exceptions reach the caller.
 */
namespace SELRANEX.Net.Services
{
    using BraroNix.Analytics;
    using BraroNix.Network;
    using SELRANEX.Net.Configuration;
    using SELRANEX.Net.Helpers;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// JSON API service.
    /// </summary>
    public class JsonApiService
    {
        /// <summary>
        /// Get request.
        /// </summary>
        /// <typeparam name="T">Return type.</typeparam>
        /// <param name="url">URL.</param>
        /// <param name="dataPowerToken">JWT token.</param>
        /// <param name="httpHeaders">Additional HTTP headers.</param>
        /// <returns>Returns object casted to type as specified.</returns>
        public async Task<T> Get<T>(string url, string dataPowerToken, Dictionary<string, string> httpHeaders = null)
        {
            using (HttpClient client = GetHttpClient())
            {
                // The token is sent under the API-Authorization header name. Each entry is
                // added under its own key.
                if (!string.IsNullOrEmpty(dataPowerToken))
                {
                    client.DefaultRequestHeaders.Add("API-Authorization", dataPowerToken);
                }

                // A null header dictionary is treated as empty.
                foreach (var header in httpHeaders ?? new Dictionary<string, string>())
                {
                    client.DefaultRequestHeaders.Add(header.Key, header.Value);
                }

                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                    {
                        return StreamHelper.ParseJsonStreamToObject<T>(contentStream);
                    }
                }
                else
                {
                    // A failed status is logged and becomes null, so for a reference T the caller
                    // receives null rather than an exception.
                    return (T)HandleExceptionsInHttpCalls(response);
                }
            }
        }

        /// <summary>
        /// Post request.
        /// </summary>
        /// <typeparam name="T">Return type.</typeparam>
        /// <param name="url">URL.</param>
        /// <param name="body">Body to post.</param>
        /// <returns>Returns content as specified type.</returns>
        public async Task<T> Post<T>(string url, object body)
        {
            try
            {
                using (HttpClient client = GetHttpClient())
                {
                    string jsonObject = JsonConvert.SerializeObject(body);
                    HttpResponseMessage response = await client.PostAsync(url, new StringContent(jsonObject, Encoding.UTF8, "application/json"));
                    // Response header names are unique, so at most one entry matches, compared
                    // case-insensitively; when none does, the default pair has a null Value, which
                    // the ?. on the next line handles.
                    var httpheader = response.Headers.SingleOrDefault(x => x.Key.Equals("X-Backside-Transport", StringComparison.InvariantCultureIgnoreCase));
                    string httpheaderValue = httpheader.Value?.FirstOrDefault();

                    if (response.IsSuccessStatusCode)
                    {
                        // A 2xx response is parsed only when this header is missing, empty or
                        // exactly "OK OK" (case-sensitive); a 2xx with any other value falls
                        // through and is handled like a failed status.
                        if (string.IsNullOrEmpty(httpheaderValue) || httpheaderValue.Equals("OK OK"))
                        {
                            using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                            {
                                return StreamHelper.ParseJsonStreamToObject<T>(contentStream);
                            }
                        }
                    }
                    var errorresultjson = await response.Content.ReadAsStringAsync();

                    return (T)HandleExceptionsInHttpCalls(response);
                }
            }
            catch (Exception)
            {
                // Any exception, from the network, serialization or parsing, becomes default(T);
                // AuthenticationService.AuthenticateDevice treats a null response as a failed
                // step.
                return default(T);
            }
        }

        /// <summary>
        /// Update request.
        /// </summary>
        /// <typeparam name="T">Return type.</typeparam>
        /// <param name="url">URL.</param>
        /// <param name="body">Body to post.</param>
        /// <returns>Returns result as specified type.</returns>
        public async Task<T> Update<T>(string url, object body)
        {
            using (HttpClient client = GetHttpClient())
            {
                string jsonObject = JsonConvert.SerializeObject(body);
                // Same flow as Get but with a PUT and a JSON body, and without the token or extra
                // headers.
                HttpResponseMessage response = await client.PutAsync(url, new StringContent(jsonObject, Encoding.UTF8, "application/json"));

                if (response.IsSuccessStatusCode)
                {
                    using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                    {
                        return StreamHelper.ParseJsonStreamToObject<T>(contentStream);
                    }
                }
                else
                {
                    return (T)HandleExceptionsInHttpCalls(response);
                }
            }
        }

        /// <summary>
        /// Delete request.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <returns>Returns result as boolean.</returns>
        public async Task<bool> Delete(string url)
        {
            using (HttpClient client = GetHttpClient())
            {
                HttpResponseMessage result = await client.DeleteAsync(url);
                // Only the status is reported: the body is not read and failures are not logged.
                return result.IsSuccessStatusCode;
            }
        }


        private HttpClient GetHttpClient()
        {
            HttpClient client = Network.CreateHttpClient();

            // Example: user name "u" and password "p" give "u:p", whose UTF-8 bytes encode to
            // "dTpw", so the header reads "Basic dTpw" under the name AppAuthorization.
            string dataPowerCredentials = string.Format("{0}:{1}", GlobalAppSettings.Settings.MacDatapowerUserName,
                                                                    GlobalAppSettings.Settings.MacDatapowerPassword);

            var dataPowerCredentialsBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(dataPowerCredentials));
            client.DefaultRequestHeaders.Add("AppAuthorization", "Basic " + dataPowerCredentialsBase64);
            return client;
        }

        /// <summary>
        /// Handles exceptions in http calls
        /// </summary>
        /// <param name="httpResponseMessage">response</param>
        private object HandleExceptionsInHttpCalls(HttpResponseMessage httpResponseMessage)
        {
            // Logs the status code and the Content object, and always returns null, which Get,
            // Post and Update cast to T.
            Analytics.TrackHandledException(
                new Exception($"Error in {nameof(JsonApiService)} call, statuscode {httpResponseMessage.StatusCode} and message {httpResponseMessage.Content}"));

            return null;
        }
    }
}
