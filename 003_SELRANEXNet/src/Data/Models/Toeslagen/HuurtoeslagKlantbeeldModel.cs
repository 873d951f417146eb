/*
 * Extends the base klantbeeld with the rented object and its co-residents. HuurObject carries
 * address text, several rent figures and a ServiceKosten breakdown. In that breakdown, each cost
 * comes as an Opgegeven and a Toegepast value.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class HuurtoeslagKlantbeeldModel : BaseKlantbeeldModel
    {
        public HuurObject HuurObject { get; set; }
        /// <summary>
        /// Starts as an empty list, so the model without co-residents enumerates cleanly.
        /// </summary>
        public List<PersoonModel> MedebewonersOpPeildatum { get; set; } = new List<PersoonModel>();
    }

    public class HuurObject
    {
        public string StraatEnHuisnrEnToevoeging { get; set; }
        public string PostcodeEnWoonplaats { get; set; }
        /// <summary>
        /// KaleHuur and Standplaatshuur are nullable, so an absent figure stays distinct from zero.
        /// Rekenhuur is a plain decimal and defaults to 0.
        /// </summary>
        public decimal? KaleHuur { get; set; }
        public decimal? Standplaatshuur { get; set; }
        public decimal Rekenhuur { get; set; }
        public decimal? TotaalToegepasteServiceKosten { get; set; }
        public ServiceKosten ServiceKosten { get; set; }
        public string HuurObjectTitle { get; set; }
    }

    public class ServiceKosten
    {
        /// <summary>
        /// Every value here is nullable, so a cost that was not supplied reads as null rather than
        /// 0.
        /// </summary>
        public decimal? EnergiekostenOpgegeven { get; set; }
        public decimal? EnergiekostenToegepast { get; set; }
        public decimal? SchoonmaakkostenOpgegeven { get; set; }
        public decimal? SchoonmaakkostenToegepast { get; set; }
        public decimal? HuismeesterkostenOpgegeven { get; set; }
        public decimal? HuismeesterkostenToegepast { get; set; }
        public decimal? DienstEnRecreatieruimtenkostenOpgegeven { get; set; }
        public decimal? DienstEnRecreatieruimtenkostenToegepast { get; set; }
    }
}
