/*
 * One Instellingen entry inside Lasten. With no JsonProperty attributes, the camel-case property
 * names serve directly as the JSON keys. Unlike KinderopvangInstelling it carries aantalUrenOpvang
 * and uurprijs, and it has no registration date strings.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    using Newtonsoft.Json;

    public class Instellingen
    {
        public string idKoi { get; set; }
        public string naam { get; set; }
        public string straat { get; set; }
        public string plaats { get; set; }
        public string land { get; set; }
        public int aantalUrenOpvang { get; set; }
        public double uurprijs { get; set; }
        public string soort { get; set; }
        public string kinderopvangType { get; set; }
        public bool buitenland { get; set; }
        public string adresBuitenland1 { get; set; }
        public string adresBuitenland2 { get; set; }
        public string adresBuitenland3 { get; set; }
    }

}
