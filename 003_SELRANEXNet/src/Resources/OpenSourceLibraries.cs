/*
 * Reads the open-source library list from an embedded JSON resource on the first read of
 * Libraries. It then returns that same list on later reads.
 */
namespace SELRANEX.Net.Resources
{
    using System.Collections.Generic;

    using SELRANEX.Net.Data.Entities;
    using SELRANEX.Net.DependencyServices;

    using Newtonsoft.Json;

    public static class OpenSourceLibraries
    {
        private static List<Bibliotheek> _libraries;

        public static List<Bibliotheek> Libraries
        {
            get
            {
                // If the JSON deserializes to null, the field stays null and the next read loads
                // the resource again.
                if (_libraries == null)
                {
                    _libraries = JsonConvert.DeserializeObject<List<Bibliotheek>>(ResourceLoader.GetAsString("SELRANEX.Net.Resources.Json.Opensource-packages.json"));
                }

                return _libraries;
            }
        }
    }
}
