/*
 * Turns the kindgebonden budget customer-view DTO into a KgbKlantbeeldModel holding the amount,
 * the applicant, an optional partner and the children on the peildatum. As in the huurtoeslag
 * mapping, every deeljaar is then passed in list order to BaseKlantbeeldMapper.MapMaandbedragen
 * with the same result model.
 */
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRANEX.Net.Mappers
{
    public class KgbKlantbeeldMapper
    {
        public static KgbKlantbeeldModel MapKgbKlantbeeldModel(KgbKlantbeeldDto klantbeeldKgb)
        {
            var kgbKlantbeeldDto = klantbeeldKgb.klantbeeldKindgebondenBudget;

            var result = new KgbKlantbeeldModel
            {
                MeldingenInBehandeling = kgbKlantbeeldDto.heeftMeldingenInBehandeling,
                Jaarbedrag = kgbKlantbeeldDto.beschikking.jaarbedrag,
                KinderenOpPeildatum = MapKinderen(kgbKlantbeeldDto),
                Aanvrager = new PersoonModel
                {
                    VolledigeNaam = StringHelper.ToNameCase(kgbKlantbeeldDto.beschikking.aanvrager.volledigeNaam),
                    Inkomen = kgbKlantbeeldDto.beschikking.aanvrager.inkomen != null
                        ? StringHelper.ToEuroString((double) kgbKlantbeeldDto.beschikking.aanvrager.inkomen)
                        : Resources.Resources.LA104,
                    BSN = kgbKlantbeeldDto.beschikking.aanvrager.bsn,
                },
                ToeslagPartnerOpPeildatum = kgbKlantbeeldDto.beschikking.toeslagpartnerOpPeildatum == null ? null : new PersoonModel
                {
                    VolledigeNaam =
                        StringHelper.ToNameCase(kgbKlantbeeldDto.beschikking.toeslagpartnerOpPeildatum.volledigeNaam),
                    Inkomen = kgbKlantbeeldDto.beschikking.toeslagpartnerOpPeildatum.inkomen != null
                        ? StringHelper.ToEuroString((double) kgbKlantbeeldDto.beschikking.toeslagpartnerOpPeildatum
                            .inkomen)
                        : Resources.Resources.LA104,
                }
            };

            foreach (var deeljaren in kgbKlantbeeldDto.beschikking.deeljaren)
            {
                BaseKlantbeeldMapper.MapMaandbedragen(result, deeljaren);
            }

            return result;
        }

        /// <summary>
        /// Maps each child to a KindModel with name case, BSN and a birth date parsed from text by
        /// DateTime.Parse. That parse follows the current culture and throws FormatException on
        /// text it cannot read. Returns an empty list, never null, when there are no children.
        /// </summary>
        private static List<KindModel> MapKinderen(KlantbeeldKgb kgbKlantbeeldDto)
        {
            var kinderenResult = new List<KindModel>();
            if (kgbKlantbeeldDto.beschikking.kinderenOpPeildatum != null &&
                kgbKlantbeeldDto.beschikking.kinderenOpPeildatum.Any())
            {
                foreach (var kind in kgbKlantbeeldDto.beschikking.kinderenOpPeildatum)
                {
                    kinderenResult.Add(new KindModel
                    {
                        VolledigeNaam = StringHelper.ToNameCase(kind.volledigeNaam),
                        BSN = kind.bsn,
                        Geboortedatum = DateTime.Parse(kind.geboortedatum)
                    });
                }
            }

            return kinderenResult;
        }
    }
}
