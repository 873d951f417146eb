/*
 * Extension helpers shared across the library: background running of tasks with error logging,
 * null-or-empty checks, Unix time, UTF-8 and Base64 conversion, SHA-256 hashing, JSON formatting
 * and stream deserialization, validators for nine-digit BSN strings and email addresses, and a
 * helper that adds an AppAuthorization header. The BSN and email validators turn exceptions and
 * regex timeouts into false. The hashing and Base64 decode helpers let library exceptions reach
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BraroNix.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BraroNix.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// The await runs on the thread pool and this method returns at once, so the caller never
        /// observes the task's outcome. An exception goes to onException when one is given;
        /// otherwise only its message is logged at Error level.
        /// </summary>
        public static void RunInBackground(this Task task, bool configureAwait = false, Action<Exception> onException = null)
        {
            Task.Run(async () =>
            {
                try
                {
                    await task.ConfigureAwait(configureAwait);
                }
                catch (Exception e)
                {
                    if (onException != null)
                    {
                        onException(e);
                        return;
                    }

                    var logMessage = $"Exception occured in Fire-and-Forget task: {e.Message}";
                    Logging.Logging.InternalLog(Logging.LogLevel.Error, logMessage);
                }
            }).ConfigureAwait(configureAwait);
        }

        /// <summary>
        /// Any() pulls at most one element, so a lazy sequence is started but not fully enumerated;
        /// null counts as empty.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> ienumerable)
        {
            return ienumerable == null || !ienumerable.Any();
        }

        /// <summary>
        /// For arguments such as List&lt;T&gt; the compiler picks this overload over the
        /// IEnumerable one, because ICollection&lt;T&gt; is more specific, and Count is read
        /// without enumerating.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// GMT DateTime to Unix time (Seconds since Unix epoch)
        /// </summary>
        public static string ConvertToUnixTime(this DateTime dateTime)
        {
            // Local and Unspecified kinds are shifted to UTC first. TotalSeconds is a double, so
            // fractions survive: 00:01:30.5 UTC on the epoch day gives "90.5", and the invariant
            // culture keeps the dot separator.
            return ((dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Capitalizes the first letter of the string
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string CapitalizeFirstLetter(this string text)
        {
            var result = text;

            // Null and empty input come back unchanged; otherwise surrounding whitespace is
            // removed before the first character is upper-cased, so "  hello " becomes "Hello".
            if (!string.IsNullOrEmpty(result))
            {
                result = result.Trim();
                result = result.Length == 1 ? result.ToUpper() : $"{char.ToUpper(result[0])}{result.Substring(1)}";
            }

            return result;
        }

        /// <summary>
        /// Restrict a string from exceeding a maximum length
        /// </summary>
        public static string MaxLength(this string value, int maxLength)
        {
            // Null yields an empty string and shorter strings pass through whole; "abcdef" with
            // maxLength 3 gives "abc". A negative maxLength makes Substring throw.
            return value?.Substring(0, Math.Min(value.Length, maxLength)) ?? string.Empty;
        }

        /// <summary>
        /// Creates SHA256 hash code from Guid value
        /// </summary>
        public static byte[] GetSha256Hash(this Guid value)
        {
            // Hashes the UTF-16 little-endian bytes of the Guid's default hyphenated text, not its
            // 16 raw bytes.
            return GetSha256Hash(Encoding.Unicode.GetBytes(value.ToString()));
        }

        /// <summary>
        /// Creates SHA256 hash code from string value
        /// </summary>
        public static byte[] GetSha256Hash(this string value)
        {
            // Uses UTF-16 (Encoding.Unicode), unlike GetBytes and EncodeBase64, which use UTF-8,
            // so the same text hashes differently from a hash of its GetBytes output.
            return GetSha256Hash(Encoding.Unicode.GetBytes(value));
        }

        /// <summary>
        /// Creates SHA256 hash code from byte value
        /// </summary>
        public static byte[] GetSha256Hash(this byte[] value)
        {
            using (var hash = new SHA256Managed())
            {
                return hash.ComputeHash(value);
            }
        }

        /// <summary>
        /// Converts the string to UTF8 byte array
        /// </summary>
        public static byte[] GetBytes(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new byte[0];
            }

            return Encoding.UTF8.GetBytes(value);
        }

        public static string EncodeBase64(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // UTF-8 bytes are then Base64-encoded: "hi" becomes "aGk=". DecodeBase64 reverses this
            // and throws FormatException on input that is not valid Base64.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public static string DecodeBase64(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var valueBytes = Convert.FromBase64String(value);
            return Encoding.UTF8.GetString(valueBytes);
        }

        public static string ToReadableJson(this string json)
        {
            try
            {
                // Re-indents valid JSON; anything unparsable, including null, is returned as it
                // came.
                return JToken.Parse(json).ToString(Formatting.Indented);
            }
            catch
            {
                return json;
            }
        }

        public static T ParseJsonStreamToObject<T>(this Stream responseStream)
        {
            // Disposing the StreamReader also closes responseStream, so the caller cannot reuse
            // the stream afterwards.
            using (var streamReader = new StreamReader(responseStream))
            using (var jsonTextReader = new JsonTextReader(streamReader))
            {
                var serializer = new JsonSerializer();
                return serializer.Deserialize<T>(jsonTextReader);
            }
        }

        /// <summary>
        /// Validator for BSN string.
        /// </summary>
        public static bool IsValidBSN(this string bsn)
        {
            try
            {
                // The first eight digits are weighted 9 down to 2 and summed, and the sum mod 11
                // must equal the ninth digit. For "111222333" the sum is 9+8+7+12+10+8+9+6 = 69
                // and 69 mod 11 = 3, which matches the last digit. A null string or a non-digit
                // throws inside the try and yields false after an Info log.
                if (bsn.Length != 9)
                    return false;

                int originalWeight = 9;
                int proof = 0;

                for (int i = 0; i < 8; i++)
                {
                    char c = bsn[i];
                    proof += int.Parse(c.ToString()) * originalWeight;
                    originalWeight--;
                }

                int lastNumber = int.Parse(bsn[8].ToString());
                return (proof % 11 == lastNumber);
            }
            catch (Exception e)
            {
                Logging.Logging.InternalLog(Logging.LogLevel.Info, $"BSN validation resulted in an exception: {e.Message}");
            }

            return false;
        }

        /// <summary>
        /// Validator for Email addresses.
        /// </summary>
        public static bool IsValidEmail(this string emailAddress)
        {
            string DomainMapper(Match match)
            {
                // IdnMapping class with default property values.
                IdnMapping idn = new IdnMapping();
                string domainName = idn.GetAscii(match.Groups[2].Value);

                return match.Groups[1].Value + domainName;
            }

            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return false;
            }

            try
            {
                // Rewrites the domain after the first '@' into its ASCII IDN form, so
                // internationalised domains can pass the ASCII-only pattern below. An invalid
                // domain makes IdnMapping throw ArgumentException, and a match slower than 200 ms
                // times out; both are logged and return false.
                emailAddress = Regex.Replace(emailAddress, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException e)
            {
                Logging.Logging.InternalLog(Logging.LogLevel.Info, $"Email validation resulted in an exception: {e.Message}");
                return false;
            }
            catch (ArgumentException e)
            {
                Logging.Logging.InternalLog(Logging.LogLevel.Info, $"Email validation resulted in an exception: {e.Message}");
                return false;
            }

            try
            {
                // The local part is either a quoted string or starts and ends with a letter or
                // digit with no two dots in a row. The domain is either a bracketed dotted IPv4
                // literal or dot-separated labels ending in a label of 2 to 24 characters. Case is
                // ignored, and a timeout beyond 250 ms returns false without logging.
                return Regex.IsMatch(emailAddress,
                    @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-0-9a-z]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to add the app authorization to the request headers
        /// </summary>
        /// <param name="httpRequestHeaders"></param>
        /// <param name="appAuthorization"></param>
        /// <returns></returns>
        public static bool TryAddAppAuthorization(this HttpRequestHeaders httpRequestHeaders, string appAuthorization)
        {
            // "a:b" is sent as "Basic YTpi". The method returns false when the header cannot be
            // added, and a null appAuthorization throws.
            string authHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes(appAuthorization));
            var authValue = $"Basic {authHeader}";

            return httpRequestHeaders.TryAddWithoutValidation("AppAuthorization", authValue);
        }
    }
}
