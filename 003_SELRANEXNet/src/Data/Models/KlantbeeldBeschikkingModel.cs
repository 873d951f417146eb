/*
 * Holds a decision's children, monthly amounts and yearly allowance total, with the monthly
 * amounts as a list of date-bounded entries.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Data.Models
{
    public class KlantbeeldBeschikkingModel
    {
        public List<KlantbeeldKindModel> Kinderen { get; set; } = new List<KlantbeeldKindModel>();
        public List<KlantbeeldMaandbedragModel> Maandbedragen { get; set; } = new List<KlantbeeldMaandbedragModel>();
        public int JaarbedragToeslag { get; set; }
        /// <summary>
        /// Unlike the other two lists, this one starts as null until it is assigned.
        /// </summary>
        public List<KlantbeeldPersoonModel> ToeslagPartners { get; set; }

        public KlantbeeldBeschikkingModel()
        {
        }
    }
}
