/*
 * Reads an embedded manifest resource of this assembly into one string. The name must be the full
 * manifest resource name; any failure, including a missing resource where the stream is null and
 * StreamReader throws, returns null instead of throwing.
 */
using System.IO;
using System.Reflection;

namespace SELRANEX.Net.DependencyServices
{
    public static class ResourceLoader
    {
        public static string GetAsString(string fileName)
        {
            try
            {
                var assembly = typeof(ResourceLoader).GetTypeInfo().Assembly;
                using (var manifestStream = assembly.GetManifestResourceStream(fileName))
                {
#pragma warning disable CC0022 // Using 'using' block more than once on same object
                    using (var reader = new StreamReader(manifestStream))
#pragma warning restore CC0022 // Using 'using' block more than once on same object
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
