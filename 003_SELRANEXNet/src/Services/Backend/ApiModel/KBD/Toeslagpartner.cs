/*
 * Extends PersoonDto with the same nullable doelgroepType and dagtaakTypes fields as Aanvrager.
 * Burger and Deeljaren use it for the partner.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class Toeslagpartner : PersoonDto
    {
        public int? doelgroepType { get; set; }
        public List<int> dagtaakTypes { get; set; }
    }
}
