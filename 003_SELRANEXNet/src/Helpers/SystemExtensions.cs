/*
 * Deep-copies an object by round-tripping it through Newtonsoft JSON, so only what the serializer
 * writes and reads back is copied.
 */
using Newtonsoft.Json;

namespace SELRANEX.Net.Helpers
{
    public static class SystemExtensions
    {
        public static T Clone<T>(this T source) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
    }
}
