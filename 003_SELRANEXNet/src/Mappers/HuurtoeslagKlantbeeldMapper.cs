/*
 * Turns the huurtoeslag customer-view DTO into a HuurtoeslagKlantbeeldModel for a given peildatum.
 * MapHuurtoeslagKlantbeeldModel fills the top-level fields, the applicant and the partner. It
 * delegates the rented dwelling to MapHuurObject and the co-residents to MapMedebewoners. It then
 * hands every deeljaar to BaseKlantbeeldMapper.MapMaandbedragen together with the result. Only
 * MapHuurObject uses the peildatum: it picks one deeljaar, plus a title that tells how that
 * deeljaar relates to the date.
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
    public static class HuurtoeslagKlantbeeldMapper
    {
        public static HuurtoeslagKlantbeeldModel MapHuurtoeslagKlantbeeldModel(HuurtoeslagKlantbeeldDto klantbeeldHuur, DateTime peildatum)
        {
            // Unwraps the inner klantbeeldHuurtoeslag object; every field below is read from it
            // and its beschikking.
            var huurtoeslagKlantbeeldDto = klantbeeldHuur.klantbeeldHuurtoeslag;

            var result = new HuurtoeslagKlantbeeldModel
            {
                MeldingenInBehandeling = huurtoeslagKlantbeeldDto.heeftMeldingenInBehandeling,
                Jaarbedrag = huurtoeslagKlantbeeldDto.beschikking.jaarbedrag,
                HuurObject = MapHuurObject(huurtoeslagKlantbeeldDto, peildatum),
                MedebewonersOpPeildatum = MapMedebewoners(huurtoeslagKlantbeeldDto),
                Aanvrager = new PersoonModel
                {
                    VolledigeNaam = StringHelper.ToNameCase(huurtoeslagKlantbeeldDto.beschikking.aanvrager.volledigeNaam),
                    Inkomen = huurtoeslagKlantbeeldDto.beschikking.aanvrager.inkomen != null
                        ? StringHelper.ToEuroString((double) huurtoeslagKlantbeeldDto.beschikking.aanvrager.inkomen)
                        : Resources.Resources.LA104,
                    BSN = huurtoeslagKlantbeeldDto.beschikking.aanvrager.bsn,
                },
                ToeslagPartnerOpPeildatum = huurtoeslagKlantbeeldDto.beschikking.toeslagpartnerOpPeildatum == null ? null : new PersoonModel
                {
                    VolledigeNaam = StringHelper.ToNameCase(huurtoeslagKlantbeeldDto.beschikking.toeslagpartnerOpPeildatum.volledigeNaam),
                    Inkomen = huurtoeslagKlantbeeldDto.beschikking.toeslagpartnerOpPeildatum.inkomen != null
                        ? StringHelper.ToEuroString((double) huurtoeslagKlantbeeldDto.beschikking.toeslagpartnerOpPeildatum.inkomen)
                        : Resources.Resources.LA104,
                }
            };

            // Each deeljaar is passed in list order against the same result model, not just the
            // one that MapHuurObject selects.
            foreach (var deeljaren in huurtoeslagKlantbeeldDto.beschikking.deeljaren)
            {
                BaseKlantbeeldMapper.MapMaandbedragen(result, deeljaren);
            }

            return result;
        }

        /// <summary>
        /// Builds one PersoonModel per co-resident, with name case and income formatted as for the
        /// applicant, and no BSN. Returns an empty list, never null, when the DTO list is null or
        /// empty.
        /// </summary>
        private static List<PersoonModel> MapMedebewoners(KlantbeeldHuurtoeslag huurtoeslagKlantbeeldDto)
        {
            var medebewonersResult = new List<PersoonModel>();

            if (huurtoeslagKlantbeeldDto.beschikking.medebewonersOpPeildatum != null &&
                huurtoeslagKlantbeeldDto.beschikking.medebewonersOpPeildatum.Any())
            {
                foreach (var medebewoner in huurtoeslagKlantbeeldDto.beschikking.medebewonersOpPeildatum)
                {
                    medebewonersResult.Add(new PersoonModel
                    {
                        VolledigeNaam = StringHelper.ToNameCase(medebewoner.volledigeNaam),
                        Inkomen = medebewoner.inkomen != null
                            ? StringHelper.ToEuroString((double) medebewoner.inkomen)
                            : Resources.Resources.LA104,
                    });
                }
            }

            return medebewonersResult;
        }

        private static HuurObject MapHuurObject(KlantbeeldHuurtoeslag huurtoeslagKlantbeeldDto, DateTime peildatum)
        {
            // First choice is the first deeljaar in list order whose datumIngang to datumEinde
            // range contains the peildatum, with both ends inclusive; the dates are parsed from
            // text on each comparison. Example: for ranges 1 Jan–30 Jun and 1 Jul–31 Dec and a
            // peildatum of 15 Mar, the first range is picked and the title stays LA340.
            var deeljaar = huurtoeslagKlantbeeldDto.beschikking.deeljaren.Find(x =>
                DateTime.Parse(x.datumIngang) <= peildatum && DateTime.Parse(x.datumEinde) >= peildatum);

            var title = Resources.Resources.LA340;
            if (deeljaar == null)
            {
                // No range holds the peildatum, so this takes the first deeljaar in list order
                // that starts after it. With the example ranges and a peildatum in the previous
                // year, that is the 1 Jan deeljaar, titled with LA370 and its start date.
                var deeljaarEerder = huurtoeslagKlantbeeldDto.beschikking.deeljaren.Find(x =>
                    DateTime.Parse(x.datumIngang) > peildatum
                );

                if (deeljaarEerder == null)
                {
                    // Every deeljaar starts on or before the peildatum and none contains it, so
                    // this takes the last deeljaar by list position, titled with LA369 and its end
                    // date. With the example ranges and a peildatum in the next year, that is the
                    // deeljaar ending 31 Dec.
                    var deeljaarLater = huurtoeslagKlantbeeldDto.beschikking.deeljaren.Last();
                    deeljaar = deeljaarLater;
                    title = string.Format(Resources.Resources.LA369,
                        DateTimeHelper.ToAppDateFormat(DateTime.Parse(deeljaarLater.datumEinde)));
                }
                else
                {
                    deeljaar = deeljaarEerder;
                    title = string.Format(Resources.Resources.LA370,
                        DateTimeHelper.ToAppDateFormat(DateTime.Parse(deeljaarEerder.datumIngang)));
                }
            }

            var result = new HuurObject
            {
                HuurObjectTitle = title,
                PostcodeEnWoonplaats = deeljaar.adres.postcodeEnWoonplaats,
                StraatEnHuisnrEnToevoeging = deeljaar.adres.straatEnHuisnrEnToevoeging,
                KaleHuur = deeljaar.huurlasten.kaleHuur,
                Standplaatshuur = deeljaar.huurlasten.standplaatshuur,
                Rekenhuur = deeljaar.huurlasten.rekenhuur,
                TotaalToegepasteServiceKosten = deeljaar.huurlasten.toegepasteServicekosten?.totaal,
                
                ServiceKosten = deeljaar.huurlasten.opgegevenServicekosten == null ||
                               deeljaar.huurlasten.toegepasteServicekosten == null
                    ? null
                    : new Data.Models.Toeslagen.ServiceKosten
                    {
                        EnergiekostenOpgegeven = deeljaar.huurlasten.opgegevenServicekosten.energie,
                        EnergiekostenToegepast = deeljaar.huurlasten.toegepasteServicekosten.energie,
                        SchoonmaakkostenOpgegeven = deeljaar.huurlasten.opgegevenServicekosten.schoonmaak,
                        SchoonmaakkostenToegepast = deeljaar.huurlasten.toegepasteServicekosten.schoonmaak,
                        HuismeesterkostenOpgegeven = deeljaar.huurlasten.opgegevenServicekosten.huismeester,
                        HuismeesterkostenToegepast = deeljaar.huurlasten.toegepasteServicekosten.huismeester,
                        DienstEnRecreatieruimtenkostenOpgegeven =
                            deeljaar.huurlasten.opgegevenServicekosten.dienstEnRecreatieruimten,
                        DienstEnRecreatieruimtenkostenToegepast =
                            deeljaar.huurlasten.toegepasteServicekosten.dienstEnRecreatieruimten,
                    }
            };

            return result;
        }
    }
}
