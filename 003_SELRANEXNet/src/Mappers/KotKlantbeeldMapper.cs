/*
 * Turns a klantbeeld DTO from the backend into the KotKlantbeeldModel: the burger, the
 * toeslagpartners, the children, and each child's institutions with their periods.
 * CreateKotKlantbeeldModel builds the top-level model, then fills day-task types, partners and
 * children, then walks every deeljaar's lasten and instellingen. The static fields _startDatum and
 * _eindDatum carry the current deeljaar's dates from that loop into MapMaandbedragen and
 * MapDeeljaren, so those two helpers only give meaningful results when called inside the loop
 * after the fields are set. Consecutive deeljaren with equal values are merged: an existing entry
 * whose end date is the day before the new start is stretched instead of a new entry being added.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using SELRANEX.Net.Services.Data;

namespace SELRANEX.Net.Mappers
{
    public static class KotKlantbeeldMapper
    {
        /// <summary>
        /// Dates of the deeljaar being processed, parsed in CreateKotKlantbeeldModel and read by
        /// MapMaandbedragen and MapDeeljaren. Being static, they keep the values of the last
        /// processed deeljaar between calls and are shared by every caller of this class.
        /// </summary>
        private static DateTime _startDatum;
        private static DateTime _eindDatum;

        /// <summary>
        /// Throws IncompleteKlantbeeldException when a child's birth date cannot be parsed, and
        /// FormatException from DateTime.Parse when a deeljaar date is malformed.
        /// </summary>
        public static async Task<KotKlantbeeldModel> CreateKotKlantbeeldModel(
            KotKlantbeeldDto kotKlantbeeld)
        {
            // A null DTO or burger gives an empty model rather than an exception.
            if (kotKlantbeeld == null || kotKlantbeeld.burger == null)
            {
                return new KotKlantbeeldModel();
            }

            // A missing income becomes the LA104 resource text instead of an amount. The
            // DagtaakTypes lists start empty and are filled by MapDoelgroepers.
            var result = new KotKlantbeeldModel
            {
                Burger = new KotKlantbeeldBurgerModel
                {
                    MeldingenInBehandeling = kotKlantbeeld.burger.meldingenInBehandeling,
                    BSN = kotKlantbeeld.burger.bsn,
                    Inkomen = kotKlantbeeld.burger.inkomen is {}
                        ? kotKlantbeeld.burger.inkomen.Value.ToEuroString()
                        : Resources.Resources.LA104,
                    VolledigeNaam = kotKlantbeeld.burger.volledigeNaam.ToNameCase(),
                    DoelgroepType =
                        kotKlantbeeld.burger.doelgroepType.MapDoelgroepType(),
                    DagtaakTypes = new System.Collections.Generic.List<DagtaakType>(),
                    Beschikking = new KotKlantbeeldBeschikkingModel
                    {
                        JaarbedragToeslag = kotKlantbeeld.burger.beschikking.jaarbedrag
                    },
                    ToeslagPartner = kotKlantbeeld.burger.toeslagpartner is null
                        ? null
                        : new KotKlantbeeldPersoonModel
                        {
                            BSN = kotKlantbeeld.burger.toeslagpartner.bsn,
                            Inkomen = kotKlantbeeld.burger.toeslagpartner.inkomen is {}
                                ? kotKlantbeeld.burger.toeslagpartner.inkomen.Value.ToEuroString()
                                : Resources.Resources.LA104,
                            VolledigeNaam = kotKlantbeeld.burger.toeslagpartner.volledigeNaam.ToNameCase(),
                            DoelgroepType = kotKlantbeeld.burger.toeslagpartner.doelgroepType.MapDoelgroepType(),
                            DagtaakTypes = new System.Collections.Generic.List<DagtaakType>()

                        }
                }
            };

            // MapDoelgroepers relies on Burger.ToeslagPartner having been created above.
            // MapKinderenMetRecht must run before the lasten loop, so that MapDeeljaarKinderen
            // finds the children by BSN instead of adding them again.
            MapDoelgroepers(kotKlantbeeld, result);
            MapToeslagPartners(kotKlantbeeld, result);
            MapKinderenMetRecht(kotKlantbeeld, result);

            // Deeljaren are expected in date order: the merge logic only matches a period ending
            // exactly the day before the current _startDatum.
            foreach (var deeljaar in kotKlantbeeld.burger.beschikking.deeljaren)
            {
                _startDatum = DateTime.Parse(deeljaar.datumIngang);
                _eindDatum = DateTime.Parse(deeljaar.datumEinde);

                MapMaandbedragen(result, deeljaar);

                foreach (var last in deeljaar.lasten)
                {
                    // The child is looked up or added even when the last has no instellingen, so
                    // every child appearing in a last ends up in Kinderen.
                    var kind = MapDeeljaarKinderen(result, last);

                    if (last.instellingen is not null &&
                        last.instellingen.Any())
                    {
                        foreach (var instelling in last.instellingen)
                        {
                            // Awaited one at a time. The returned model is reused for the same
                            // idKoi under the same child, so that institution's periods from later
                            // deeljaren collect in one Deeljaren list.
                            var instellingModel = await MapInstellingen(kind, instelling);
                            MapDeeljaren(last, instelling, instellingModel);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Copies numeric day-task codes into the enum lists of the burger and the toeslagpartner.
        /// Codes that are not defined members of DagtaakType are silently dropped.
        /// </summary>
        private static void MapDoelgroepers(
            KotKlantbeeldDto kotKlantbeeld,
            KotKlantbeeldModel result)
        {
            foreach (var type in kotKlantbeeld.burger.dagtaakTypes)
            {
                if (Enum.IsDefined(typeof(DagtaakType), type))
                {
                    result.Burger.DagtaakTypes.Add((DagtaakType) type);
                }
            }

            // Matches the creation condition in CreateKotKlantbeeldModel, so Burger.ToeslagPartner
            // is non-null here.
            if (kotKlantbeeld.burger.toeslagpartner is not null)
            {
                foreach (var type in kotKlantbeeld.burger.toeslagpartner.dagtaakTypes)
                {
                    if (Enum.IsDefined(typeof(DagtaakType), type))
                    {
                        result.Burger.ToeslagPartner.DagtaakTypes.Add((DagtaakType) type);
                    }
                }
            }
        }

        /// <summary>
        /// Maps backend target-group codes to DoelgroepType. For example, 11 gives TrajectNaarWerk
        /// and 6 gives Opleiding. Null, 1, 7 and any unlisted code give None.
        /// </summary>
        private static DoelgroepType MapDoelgroepType(this int? doelgroepTypeCode)
        {
            return doelgroepTypeCode switch
            {
                2 or 3 or 4 or 11 => DoelgroepType.TrajectNaarWerk,
                5 or 6 => DoelgroepType.Opleiding,
                8 => DoelgroepType.Inburgeringscursus,
                9 => DoelgroepType.TrjactNaarWerkViaGemeente,
                10 => DoelgroepType.TrajectNaarWerkViaUwv,
                _ => DoelgroepType.None
            };
        }

        /// <summary>
        /// Example: a deeljaar from 1 Jan to 31 Mar with maandbedrag 500, then one from 1 Apr to 30
        /// Jun with 500, leaves one entry from 1 Jan to 30 Jun. If the second amount were 450, a
        /// second entry would start on 1 Apr. SingleOrDefault throws if two entries match.
        /// </summary>
        private static void MapMaandbedragen(
            KotKlantbeeldModel result,
            Deeljaren deeljaar)
        {
            var maandbedrag = result.Burger.Beschikking.Maandbedragen.SingleOrDefault(x =>
                x.EindDatum == _startDatum.AddDays(-1) && x.Bedrag == deeljaar.maandbedrag);

            if (maandbedrag is not null)
            {
                maandbedrag.EindDatum = _eindDatum;
            }
            else
            {
                result.Burger.Beschikking.Maandbedragen.Add(
                    new KlantbeeldMaandbedragModel
                    {
                        StartDatum = _startDatum,
                        EindDatum = _eindDatum,
                        Bedrag = deeljaar.maandbedrag
                    });
            }
        }
        
        /// <summary>
        /// Builds the list shown as toeslagpartners: the burger itself, the main toeslagpartner,
        /// then the partner of each deeljaar. Duplicates are removed by BSN.
        /// </summary>
        private static void MapToeslagPartners(
            KotKlantbeeldDto kotKlantbeeld,
            KotKlantbeeldModel klantbeeldModel)
        {
            var deeljaarPartners = kotKlantbeeld
                .burger
                .beschikking
                .deeljaren
                .Select(x => x.toeslagpartner)
                .Where(y => y is not null)
                .ToList();

            // The burger and the main partner are added first, so GroupBy/FirstOrDefault keeps
            // these instances, with their filtered DagtaakTypes, over deeljaar copies with the
            // same BSN.
            var toeslagPartners = new System.Collections.Generic.List<KotKlantbeeldPersoonModel>
            {
                klantbeeldModel.Burger
            };

            if (klantbeeldModel.Burger.ToeslagPartner is {})
            {
                toeslagPartners.Add(klantbeeldModel.Burger.ToeslagPartner);
            }

            // Unlike MapDoelgroepers, deeljaar partner codes are cast without an Enum.IsDefined
            // check, so undefined codes stay as numeric enum values.
            toeslagPartners.AddRange(
                deeljaarPartners.Select(x =>
                    new KotKlantbeeldPersoonModel
                    {
                        BSN = x.bsn,
                        Inkomen = x.inkomen is {}
                            ? x.inkomen.Value.ToEuroString()
                            : Resources.Resources.LA104,
                        VolledigeNaam = x.volledigeNaam.ToNameCase(),
                        DoelgroepType = x.doelgroepType.MapDoelgroepType(),
                        DagtaakTypes = x.dagtaakTypes.Any()
                            ? x.dagtaakTypes.Select(y => (DagtaakType) y).ToList()
                            : new System.Collections.Generic.List<DagtaakType>()
                    }));

            //doe eerst een group by
            var distinctedPersons = toeslagPartners
                .GroupBy(x => x.BSN)
                .Select(y => y.FirstOrDefault())
                .ToList();

            klantbeeldModel.Burger.Beschikking.ToeslagPartners = distinctedPersons;
        }

        /// <summary>
        /// Returns the child's institution model for idKoi, creating it on first use. Unparseable
        /// soort and kinderopvangType fall back to Kinderopvanginstelling and BuitenschoolseOpvang.
        /// KotKlantbeeldService is therefore queried at most once per child and institution.
        /// </summary>
        private static async Task<KotKlantbeeldInstellingModel> MapInstellingen(KotKlantbeeldKindModel kind,
            Instellingen instelling)
        {
            var instellingModel = kind.Instellingen.SingleOrDefault(x =>
                    x.Id == instelling.idKoi);

                if (instellingModel is null)
                {
                    instellingModel = new KotKlantbeeldInstellingModel
                    {
                        Id = instelling.idKoi,
                        Naam = instelling.naam,
                        Adres = instelling.straat,
                        Plaats = instelling.plaats,
                        AdresBuitenland1 = instelling.adresBuitenland1,
                        AdresBuitenland2 = instelling.adresBuitenland2,
                        AdresBuitenland3 = instelling.adresBuitenland3,
                        Land = instelling.land,
                        IsBuitenlandseInstelling = instelling.buitenland,
                        InstellingSoort = Enum.TryParse(instelling.soort,
                            out InstellingSoort instellingSoort)
                            ? instellingSoort
                            : InstellingSoort.Kinderopvanginstelling,
                        KinderopvangType = Enum.TryParse(instelling.kinderopvangType,
                            out KinderopvangType kinderopvangType)
                            ? kinderopvangType
                            : KinderopvangType.BuitenschoolseOpvang
                    };

                    // When this returns null, both registration dates keep their DateTime
                    // defaults.
                    var kinderopvangInstelling =
                        await KotKlantbeeldService.Instance.GetInstelling(instelling.idKoi,
                            instelling.buitenland);

                    if (kinderopvangInstelling != null)
                    {
                        // A failed parse leaves datumInschrijving at DateTime.MinValue, which is
                        // then stored as is.
                        DateTime.TryParse(kinderopvangInstelling.DatumInschrijving,
                            out var datumInschrijving);

                        bool isDatumUitschrijvingValid =
                            DateTime.TryParse(kinderopvangInstelling.DatumUitschrijving,
                                out var datumUitschrijving);

                        instellingModel.DatumInschrijving = datumInschrijving;
                        // A missing or unparseable end of registration is stored as
                        // DateTime.MaxValue, meaning no end date.
                        instellingModel.DatumUitschrijving = isDatumUitschrijvingValid
                            ? datumUitschrijving
                            : DateTime.MaxValue;
                    }

                    // Added only on creation, so later deeljaren find this model through the
                    // SingleOrDefault above.
                    kind.Instellingen.Add(instellingModel);
                }

                return instellingModel;
        }

        /// <summary>
        /// Adds the children listed on the burger. A null or empty list adds nothing, but one
        /// unparseable birth date aborts the whole mapping with IncompleteKlantbeeldException.
        /// </summary>
        private static void MapKinderenMetRecht(
            KotKlantbeeldDto kotKlantbeeld,
            KotKlantbeeldModel result)
        {
            if (kotKlantbeeld.burger.kinderen is not null &&
                kotKlantbeeld.burger.kinderen.Any())
            {
                foreach (var kind in kotKlantbeeld.burger.kinderen)
                {
                    if (DateTime.TryParse(kind.geboortedatum,
                        out var geboorteDatum))
                    {
                        result.Burger.Beschikking.Kinderen.Add(new KotKlantbeeldKindModel
                        {
                            BSN = kind.bsn,
                            VolledigeNaam = kind.volledigeNaam.ToNameCase(),
                            Geboortedatum = geboorteDatum
                        });
                    }
                    else
                    {
                        throw new IncompleteKlantbeeldException();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the last's child by BSN among the known children, or appends it when it appears
        /// only in the lasten. SingleOrDefault throws if Kinderen already holds two entries with
        /// that BSN.
        /// </summary>
        private static KotKlantbeeldKindModel MapDeeljaarKinderen(KotKlantbeeldModel result, Lasten last)
        {
            var kind = result.Burger.Beschikking.Kinderen.SingleOrDefault(x =>
                x.BSN == last.kind.bsn);

            if (kind == null)
            {
                if (DateTime.TryParse(last.kind.geboortedatum,
                    out var geboorteDatum))
                {
                    kind = new KotKlantbeeldKindModel
                    {
                        BSN = last.kind.bsn,
                        VolledigeNaam = last.kind.volledigeNaam.ToNameCase(),
                        Geboortedatum = geboorteDatum
                    };
                    result.Burger.Beschikking.Kinderen.Add(kind);
                }
                else
                {
                    throw new IncompleteKlantbeeldException();
                }
            }

            return kind;
        }

        /// <summary>
        /// Extends or adds an institution period, like MapMaandbedragen does for amounts. A match
        /// needs an end date one day before _startDatum plus equal hours, hourly rate and opvang
        /// type, using the same enum fallback as MapInstellingen.
        /// </summary>
        private static void MapDeeljaren(
            Lasten last,
            Instellingen instelling,
            KotKlantbeeldInstellingModel instellingModel)
        {
            var deeljaarModel =
                instellingModel.Deeljaren.SingleOrDefault(x =>
                    x.EindDatum == _startDatum.AddDays(-1) &&
                    x.AantalUren == instelling.aantalUrenOpvang &&
                    x.Uurtarief == instelling.uurprijs &&
                    x.OpvangType ==
                    (Enum.TryParse(instelling.kinderopvangType,
                        out KinderopvangType kinderopvangType)
                        ? kinderopvangType
                        : KinderopvangType.BuitenschoolseOpvang));

            if (deeljaarModel is not null)
            {
                // An extended period keeps the capped values set when it was created; they are not
                // recomputed from this deeljaar.
                deeljaarModel.EindDatum = _eindDatum;
            }
            else
            {
                deeljaarModel = new KotKlantbeeldInstellingDeeljaarModel
                {
                    AantalUren = instelling.aantalUrenOpvang,
                    Uurtarief = instelling.uurprijs,
                    OpvangType = Enum.TryParse(instelling.kinderopvangType,
                        out KinderopvangType kinderopvangType)
                        ? kinderopvangType
                        : KinderopvangType.BuitenschoolseOpvang,
                    EindDatum = _eindDatum,
                    IngangsDatum = _startDatum,
                    Id = instelling.idKoi
                };

                // The capping data is matched on the raw soort and kinderopvangType strings, not
                // on the parsed enums, so a fallback enum value does not affect this match.
                if (last.lastPerOpvangvormEnSoort is not null &&
                    last.lastPerOpvangvormEnSoort.Any())
                {
                    var lastPerOpvang = last.lastPerOpvangvormEnSoort.FirstOrDefault(x =>
                        x.instellingsoort == instelling.soort &&
                        x.opvangVorm == instelling.kinderopvangType);

                    if (lastPerOpvang is not null)
                    {
                        deeljaarModel.AantalUrenAfgetopt = lastPerOpvang.totaalUrenOpvangPerVormEnSoort;
                        deeljaarModel.UurtariefAfgetopt = lastPerOpvang.gemiddeldeUurprijs;
                        deeljaarModel.Aftoppingstekst =
                            SetAftoppingstekst(lastPerOpvang);
                    }
                }

                instellingModel.Deeljaren.Add(deeljaarModel);
            }
        }

        /// <summary>
        /// Builds the capping explanation for one opvang kind and soort. Only the soorts
        /// Kindercentrum and Gastouderopvang get texts, each from its own three resources: rate
        /// only, hours only, or both.
        /// </summary>
        private static string SetAftoppingstekst(
            LastPerOpvangvormEnSoort last)
        {
            var aftoppingUurtariefString = string.Empty;
            var aftoppingUrenString = string.Empty;
            var aftoppingUrenUurtariefString = string.Empty;

            if (last.instellingsoort == "Kindercentrum")
            {
                // ToString("N") formats the average hourly rate with group separators and two
                // decimals in the current culture.
                aftoppingUurtariefString =
                    string.Format(Resources.Resources.AF001,
                        last.gemiddeldeUurprijs.ToString("N"));

                aftoppingUrenString =
                    string.Format(Resources.Resources.AF002,
                        last.totaalUrenOpvangPerVormEnSoort);

                aftoppingUrenUurtariefString =
                    string.Format(Resources.Resources.AF003,
                        last.totaalUrenOpvangPerVormEnSoort,
                        last.gemiddeldeUurprijs.ToString("N"));
            }
            else if (last.instellingsoort == "Gastouderopvang")
            {
                aftoppingUurtariefString =
                    string.Format(Resources.Resources.AF004,
                        last.gemiddeldeUurprijs.ToString("N"));

                aftoppingUrenString =
                    string.Format(Resources.Resources.AF005,
                        last.totaalUrenOpvangPerVormEnSoort);

                aftoppingUrenUurtariefString =
                    string.Format(Resources.Resources.AF006,
                        last.totaalUrenOpvangPerVormEnSoort,
                        last.gemiddeldeUurprijs.ToString("N"));
            }

            // Picks the text from the two capping flags. For any other soort the strings stay
            // empty, so a set flag returns an empty string there.
            if (last.indicatieGemiddeldeUurprijsAfgetopt &&
                !last.indicatieTotaalurenOpvangAfgetopt)
            {
                return aftoppingUurtariefString;
            }
            else if (!last.indicatieGemiddeldeUurprijsAfgetopt &&
                     last.indicatieTotaalurenOpvangAfgetopt)
            {
                return aftoppingUrenString;
            }
            else if (last.indicatieGemiddeldeUurprijsAfgetopt &&
                     last.indicatieTotaalurenOpvangAfgetopt)
            {
                return aftoppingUrenUurtariefString;
            }

            // Reached only when neither the hourly rate nor the total hours were capped.
            return null;
        }
    }
}
