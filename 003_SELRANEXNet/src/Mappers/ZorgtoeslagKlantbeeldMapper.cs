/*
 * Maps a ZorgtoeslagKlantbeeldDto into a ZorgtoeslagKlantbeeldModel. Header values come from
 * klantbeeldZorgtoeslag and its beschikking, and names and incomes are formatted through
 * StringHelper. Each deeljaren entry is then passed to BaseKlantbeeldMapper.MapMaandbedragen
 * together with the same model.
 */
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;

namespace SELRANEX.Net.Mappers
{
    public class ZorgtoeslagKlantbeeldMapper
    {
        public static ZorgtoeslagKlantbeeldModel MapZorgtoeslagKlantbeeldModel(ZorgtoeslagKlantbeeldDto zorgKlantbeeld)
        {
            var beschikkingREST = zorgKlantbeeld.klantbeeldZorgtoeslag.beschikking;

            // A missing income shows the LA104 resource text instead of a euro amount. The partner
            // stays null when toeslagpartnerOpPeildatum is absent, and unlike the applicant it
            // gets no BSN.
            var klantbeeldREST = new ZorgtoeslagKlantbeeldModel()
            {
                MeldingenInBehandeling = zorgKlantbeeld.klantbeeldZorgtoeslag.heeftMeldingenInBehandeling,
                Jaarbedrag = beschikkingREST.jaarbedrag,
                Aanvrager = new PersoonModel
                {
                    VolledigeNaam = StringHelper.ToNameCase(beschikkingREST.aanvrager.volledigeNaam),
                    BSN = beschikkingREST.aanvrager.bsn,
                    Inkomen = beschikkingREST.aanvrager.inkomen == null
                        ? Resources.Resources.LA104
                        : StringHelper.ToEuroString(beschikkingREST.aanvrager.inkomen.Value)
                },
                ToeslagPartnerOpPeildatum = beschikkingREST.toeslagpartnerOpPeildatum == null ? null : new PersoonModel
                {
                    VolledigeNaam = StringHelper.ToNameCase(beschikkingREST.toeslagpartnerOpPeildatum.volledigeNaam),
                    Inkomen = beschikkingREST.toeslagpartnerOpPeildatum.inkomen == null
                        ? Resources.Resources.LA104
                        : StringHelper.ToEuroString(beschikkingREST.toeslagpartnerOpPeildatum.inkomen.Value)
                },
            };
            
            var result = klantbeeldREST;

            // Entries are applied in the order deeljaren lists them, and each one acts on the
            // single result object.
            foreach (var betaling in beschikkingREST.deeljaren)
            {
                BaseKlantbeeldMapper.MapMaandbedragen(result, betaling);
            }

            return result;
        }
    }
}
