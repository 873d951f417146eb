/*
 * Extends PersoonDto with a nullable doelgroepType code and a list of dagtaakTypes codes.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class Aanvrager : PersoonDto
    {
        public int? doelgroepType { get; set; }
        public List<int> dagtaakTypes { get; set; }
    }
}
