/*
 * JSON and byte extensions for streams. ParseJsonStreamToObject deserializes into T with a default
 * Newtonsoft serializer and disposes the passed stream through its reader; ReadFully copies the
 * remaining bytes into an array and leaves the stream open.
 */
using Newtonsoft.Json;
using System.IO;

namespace SELRANEX.Net.Helpers
{
    public static class StreamHelper
    {
        public static T ParseJsonStreamToObject<T>(this Stream responseStream)
        {
            using (var sr = new StreamReader(responseStream))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                var serializer = new JsonSerializer();
                return serializer.Deserialize<T>(reader);
            }
        }

        public static byte[] ReadFully(this Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
