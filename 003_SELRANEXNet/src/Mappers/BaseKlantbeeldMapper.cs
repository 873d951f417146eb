using System;
using System.Linq;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;

namespace SELRANEX.Net.Mappers
{
    /// <summary>
    /// The parts the Huur-, Zorg- and Kgb-mappers share.
    /// </summary>
    public static class BaseKlantbeeldMapper
    {
        /// <summary>
        /// A part-year that starts the day after an existing entry ends, with the same amount,
        /// extends that entry; otherwise it adds a new one (as KotKlantbeeldMapper does). DateTime.Parse
        /// throws if a part-year date cannot be parsed.
        /// </summary>
        public static void MapMaandbedragen(BaseKlantbeeldModel result, BaseDeeljarenDto deeljaar)
        {
            var startDatum = DateTime.Parse(deeljaar.datumIngang);
            var eindDatum = DateTime.Parse(deeljaar.datumEinde);

            var maandbedrag = result.Maandbedragen.SingleOrDefault(x =>
                x.EindDatum == startDatum.AddDays(-1) && x.Bedrag == deeljaar.maandbedrag);

            if (maandbedrag is not null)
            {
                maandbedrag.EindDatum = eindDatum;
            }
            else
            {
                result.Maandbedragen.Add(
                    new KlantbeeldMaandbedragModel
                    {
                        StartDatum = startDatum,
                        EindDatum = eindDatum,
                        Bedrag = deeljaar.maandbedrag
                    });
            }
        }
    }
}
