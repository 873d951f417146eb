/*
 * Fetches a citizen's childcare-allowance overview from the backend for a chosen year and turns
 * the raw KOT response into a KlantbeeldModel, which it stores on a lazily created shared
 * instance. GetOrRefreshKlantbeeldForYear works out a reference date and calls
 * GetOrRefreshKlantbeeld. On HTTP 200 that method builds the model through CreateKlantbeeldModel;
 * on 204 it probes earlier and later years through ScanOtherYearsForRecht. CreateKlantbeeldModel
 * runs the Map helpers in a fixed order: people and children first, then for each deeljaar the
 * monthly amounts, children and institutions, with the deeljaar start and end dates passed through
 * instance fields. A successful year switch is announced through MessagingCenter, and a separate
 * call returns the raw response for the right check without touching the stored model.
 */
using BraroNix.Analytics;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using static SELRANEX.Net.Data.DataEnums;

namespace SELRANEX.Net.Services.Data
{
    /// <summary>
    /// Service voor het maken en bijhouden van het klantbeeld
    /// </summary>
    public class KlantbeeldService : DataServiceBase
    {
        /// <summary>
        /// Created on the first access of Instance and cleared by Reset, so the next access after a
        /// reset builds a fresh service.
        /// </summary>
        private static KlantbeeldService _instance;
        /// <summary>
        /// Holds the last built model. Each successful fetch replaces it, it becomes an empty
        /// GeenKotDitJaar model when only another year has data, and Reset sets it to null.
        /// </summary>
        public KlantbeeldModel Klantbeeld { get; set; }
        private KlantbeeldService()
        {
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static KlantbeeldService Instance
        {
            // Besides returning the singleton, every access reassigns the process-wide
            // JsonConvert.DefaultSettings. From then on, any JsonConvert call that passes no
            // settings of its own skips null values when writing and ignores unknown members when
            // reading.
            get
            {
                if (_instance == null)
                {
                    _instance = new KlantbeeldService();
                }

                // set defaults voor JSON serialization
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                JsonConvert.DefaultSettings = () => settings;

                return _instance;
            }
        }

        /// <summary>
        /// Start and end of the deeljaar being processed. CreateKlantbeeldModel sets both before
        /// calling MapMaandbedragen and MapDeeljaren, which read them here instead of taking them
        /// as parameters.
        /// </summary>
        private DateTime _startDatum;
        private DateTime _eindDatum;
        /// <summary>
        /// Reassigned from AuthenticatedRestService before every use, so no call depends on an
        /// earlier call having set it.
        /// </summary>
        private IKlantBeeld _dataService;
        /// <summary>
        /// Set when GetOrRefreshKlantbeeld swallowed an error; GetOrRefreshKlantbeeldForYear reads
        /// it right after awaiting that call to decide its result.
        /// </summary>
        private bool _ophalenMislukt;

        /// <summary>
        /// Returns false when offline, when jaar lies outside the configured start and end years,
        /// or when the fetch failed. Returns true without any request when jaar already is the
        /// chosen year. KlantbeeldException and IncompleteKlantbeeldException from the fetch reach
        /// the caller.
        /// </summary>
        public async Task<bool> GetOrRefreshKlantbeeldForYear(int jaar)
        {
            if (ConnectivityHelper.IsConnectedToInternet()
                && jaar <= GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear
                && jaar >= GlobalAppSettings.Settings.ParametersVoorApp.SelranexStartYear)
            {
                if (GlobalAppSettings.Settings.ChosenYear != jaar)
                {
                    // The reference date depends on where jaar lies relative to today: a past year
                    // Y uses 31-12-Y, a future year uses 1-1-Y, and the current year uses today's
                    // date without its time part.
                    DateTime peildatum;
                    if (jaar < DateTimeService.Instance.Now.Year)
                    {
                        peildatum = new DateTime(jaar, 12, 31);
                    }
                    else if (jaar > DateTimeService.Instance.Now.Year)
                    {
                        peildatum = new DateTime(jaar, 1, 1);
                    }
                    else
                    {
                        peildatum = new DateTime(DateTimeService.Instance.Now.Year, DateTimeService.Instance.Now.Month, DateTimeService.Instance.Now.Day);
                    }

                    // The date goes out as dd-MM-yyyy; ScanOtherYearsForRecht parses it back with
                    // the d-M-yyyy pattern, which also accepts two-digit days and months.
                    await GetOrRefreshKlantbeeld(peildatum.ToString("dd-MM-yyyy"));
                    if (_ophalenMislukt)
                    {
                        return false;
                    }
                    // The chosen year is only stored after a fetch that did not fail. This
                    // includes the case where another year was found and Klantbeeld holds only the
                    // GeenKotDitJaar marker; subscribers to the Klantbeeld message then read the
                    // new model.
                    GlobalAppSettings.Settings.ChosenYear = jaar;
                    MessagingCenter.Send(this, nameof(Klantbeeld));
                }
                return true;
            }

            return false;
        }
        /// <summary>
        /// Haal het klantbeeld op bij de backend
        /// </summary>
        /// <param name="peildatum"></param>
        /// <returns></returns>
        /// <exception cref="KlantbeeldException"></exception>
        /// <exception cref="IncompleteKlantbeeldException"></exception>
        public async Task GetOrRefreshKlantbeeld(string peildatum)
        {
            // The failure flag is cleared first so that a failure from an earlier call does not
            // leak into this one. When offline, the method returns without a request and without
            // setting the flag, leaving Klantbeeld unchanged.
            _ophalenMislukt = false;
            if (!ConnectivityHelper.IsConnectedToInternet()) return;

            try
            {
                _dataService = AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

                // RetryPolicy wraps the request, so any retries happen before the status code is
                // checked here.
                var kotKlantbeeld = await RetryPolicy.ExecuteAsync(async () => await _dataService.GetKotKlantbeeldAsync(peildatum));

                // A 200 builds a new model. A 204 means no data for this date, so other years are
                // searched, and a KlantbeeldException carrying the status is thrown only if none
                // of them has data. Any other status throws directly.
                if (kotKlantbeeld.StatusCode == HttpStatusCode.OK)
                {
                    Klantbeeld = await CreateKlantbeeldModel(kotKlantbeeld.Content);
                }
                else if (kotKlantbeeld.StatusCode == HttpStatusCode.NoContent)
                {
                    if (!await ScanOtherYearsForRecht(peildatum, kotKlantbeeld))
                    {
                        throw new KlantbeeldException(kotKlantbeeld.StatusCode);
                    }
                }
                else
                {
                    throw new KlantbeeldException(kotKlantbeeld.StatusCode);
                }
            }
            catch (IncompleteKlantbeeldException)
            {
                // A child without a parsable birth date reaches the caller unchanged instead of
                // being turned into the generic error.
                throw;
            }
            catch (Exception ex)
            {
                // KlantbeeldException is passed on as well. Every other exception, such as a
                // request error or a date that DateTime.Parse rejects, sets the failure flag and
                // goes to HandleException with the FO023 resource text.
                if (ex is KlantbeeldException) throw;
                _ophalenMislukt = true;
                HandleException(ex, Resources.Resources.FO023);
            }
        }
        /// <summary>
        /// Klantbeeld voor rechtcheck, de verschillen met het klantbeeld zijn:
        /// Gebruikt de  'Beschikking/Systeem/Beschikking' data van KOT
        /// Toont dezelfde data over meerdere jaren 
        /// Bevat geen niet binnen het toekomstige KOT gerelateerde kinderen (bijv. kind nog zonder instelling)
        /// </summary>
        /// <param name="peildatum"></param>
        /// <returns></returns>
        public async Task<KotKlantbeeld> GetKlantbeeldVoorRechtCheck(string peildatum)
        {
            // Unlike GetOrRefreshKlantbeeld, this makes a single request without RetryPolicy and
            // never changes Klantbeeld. Null means offline, an exception or an unexpected status,
            // while an empty KotKlantbeeld means the backend answered 204, so the caller can tell
            // "no data" from a failure.
            if (!ConnectivityHelper.IsConnectedToInternet()) return null;

            try
            {
                _dataService = AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

                var kotKlantbeeld = await _dataService.GetKotKlantbeeldAsync(peildatum);

                if (kotKlantbeeld.StatusCode == HttpStatusCode.OK)
                {
                    return kotKlantbeeld.Content;
                }
                else if (kotKlantbeeld.StatusCode == HttpStatusCode.NoContent)
                {
                    return new KotKlantbeeld();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Errors here are only tracked through TrackHandledException, not passed to
                // HandleException, and end in a null result.
                ex.TrackHandledException();
                return null;
            }
        }

        /// <summary>
        /// Queries the service at KinderopvangOrganisatieBaseUrl rather than the klantbeeld URL.
        /// MapInstellingen calls this for each institution the first time it appears for a child.
        /// Offline or any exception gives null, with the exception going to HandleException.
        /// </summary>
        public async Task<KinderopvangInstelling> GetInstelling(string koiId, bool isBuitenland)
        {
            if (!ConnectivityHelper.IsConnectedToInternet()) return null;

            try
            {
                return await AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings.KinderopvangOrganisatieBaseUrl)
                                                      .GetInstellingAsync(koiId, isBuitenland);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return null;
            }
        }


        /// <summary>
        /// Reset singleton
        /// </summary>
        public override void Reset()
        {
            // Clearing the static reference makes the next Instance access build a new service
            // with fresh fields; clearing Klantbeeld here affects code that still holds the old
            // instance.
            _instance = null;
            _dataService = null;
            Klantbeeld = null;
        }

        /// <summary>
        /// Wanneer er in een verleden of toekomstig kot jaar wel recht wordt gevonden,
        /// laat dan het klantbeeld van dat jaar zien, specificeer dit wel in het model
        /// </summary>
        /// <param name="peildatum"></param>
        /// <param name="kotKlantbeeld"></param>
        /// <returns></returns>
        private async Task<bool> ScanOtherYearsForRecht(string peildatum, Refit.ApiResponse<KotKlantbeeld> kotKlantbeeld)
        {
            // Other string forms fall back to DateTime.Parse with the current culture, which
            // throws FormatException when it cannot parse; that exception ends in the generic
            // catch of GetOrRefreshKlantbeeld.
            var year = DateTime.TryParseExact(peildatum, "d-M-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedPeildatum)
                ? parsedPeildatum.Year
                : DateTime.Parse(peildatum).Year;

            var firstYear = GlobalAppSettings.Settings.ParametersVoorApp.SelranexStartYear;
            var lastYear = GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear;

            var heeftKot = false;

            // A range of a single year leaves no other year to search, so false is returned
            // without any request.
            if (firstYear == lastYear)
            {
                return heeftKot;
            }

            // The search goes outward from year: at the end year only backward, at the start year
            // only forward, and otherwise backward first and forward only when no past year had
            // data. For example, with a five-year range and year in the middle, up to two past
            // years and then two future years are requested, one request each.
            if (year == lastYear)
            {
                // scan van het vorige jaar t/m het eerste jaar
                heeftKot = await HeeftKotInVerleden(year, firstYear);
            }
            else if (year == firstYear && !heeftKot)
            {
                // scan van het volgende jaar t/m het laatste jaar
                heeftKot = await HeeftKotInToekomst(year, lastYear);
            }
            else
            {
                // scan terug en scan later
                heeftKot = await HeeftKotInVerleden(year, firstYear);
                if (!heeftKot)
                {
                    heeftKot = await HeeftKotInToekomst(year, lastYear);
                }
            }

            return heeftKot;
        }

        /// <summary>
        /// Zoek iteratief naar KOT in een verleden jaar, het eerste jaar wat
        /// wel een KOT kent, kan gebruikt worden om restrecht te tonen.
        /// </summary>
        private async Task<bool> HeeftKotInVerleden(int year, int firstYear)
        {
            var heeftKot = false;

            _dataService = AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

            // The loop starts at the year before year and goes down to firstYear inclusive, asking
            // about each year as of its last day; the first 200 stops the search.
            year--;
            while (year >= firstYear)
            {
                var kotKlantbeeld = await RetryPolicy.ExecuteAsync(async () => await _dataService.GetKotKlantbeeldAsync($"31-12-{year}"));
                if (kotKlantbeeld.StatusCode == HttpStatusCode.OK)
                {
                    // Only the fact that another year has data is kept: Klantbeeld becomes an
                    // empty model marked GeenKotDitJaar, and the found response's content is not
                    // used. Any other status moves on to the next year, and exceptions from the
                    // request go up to GetOrRefreshKlantbeeld.
                    Klantbeeld = new KlantbeeldModel { GeenKotDitJaar = true };
                    heeftKot = true;
                    break;
                }
                year--;
            }

            return heeftKot;
        }

        /// <summary>
        /// Zoek iteratief naar KOT in een toekomstig jaar, het eerste jaar wat
        /// wel een KOT kent, kan gebruikt worden om restrecht te tonen.
        /// </summary>
        private async Task<bool> HeeftKotInToekomst(int year, int lastYear)
        {
            var heeftKot = false;

            _dataService = AuthenticatedRestService.Instance.For<IKlantBeeld>(GlobalAppSettings.Settings.KlantbeeldBaseUrl);

            // Mirrors HeeftKotInVerleden: it runs from the year after year up to lastYear
            // inclusive, asks about each year as of its first day, and stops at the first 200 with
            // the same GeenKotDitJaar marker model.
            year++;
            while (year <= lastYear)
            {
                var kotKlantbeeld = await RetryPolicy.ExecuteAsync(async () => await _dataService.GetKotKlantbeeldAsync($"1-1-{year}"));
                if (kotKlantbeeld.StatusCode == HttpStatusCode.OK)
                {
                    Klantbeeld = new KlantbeeldModel { GeenKotDitJaar = true };
                    heeftKot = true;
                    break;
                }
                year++;
            }

            return heeftKot;
        }
        /// <summary>
        /// Builds the model in a fixed order: person data, then MapDoelgroepers, MapToeslagPartners
        /// and MapKinderenMetRecht, then the deeljaren. Children with a right must be added before
        /// the deeljaren so that MapDeeljaarKinderen finds them by BSN instead of adding them
        /// again.
        /// </summary>
        private async Task<KlantbeeldModel> CreateKlantbeeldModel(KotKlantbeeld kotKlantbeeld)
        {
            if (kotKlantbeeld is null || kotKlantbeeld.burger == null)
            {
                // nog geen kot beschikbaar door vereffen toeslagjaar
                return new KlantbeeldModel();
            }

            // Incomes appear as a euro sign plus the amount with thousands separators and no
            // decimals in the current culture, or as the LA104 resource text when missing.
            // DagtaakTypes start as empty lists because MapDoelgroepers adds to them.
            var result = new KlantbeeldModel
            {
                Burger = new KlantbeeldBurgerModel
                {
                    MeldingenInBehandeling = kotKlantbeeld.burger.meldingenInBehandeling,
                    BSN = kotKlantbeeld.burger.bsn,
                    Inkomen = kotKlantbeeld.burger.inkomen.HasValue ? $"€ {kotKlantbeeld.burger.inkomen.Value:N0}" : Resources.Resources.LA104,
                    VolledigeNaam = StringHelper.ToNameCase(kotKlantbeeld.burger.volledigeNaam),
                    DoelgroepType = MapDoelgroepType(kotKlantbeeld.burger.doelgroepType),
                    DagtaakTypes = new List<DagtaakType>(),
                    Beschikking = new KlantbeeldBeschikkingModel
                    {
                        JaarbedragToeslag = kotKlantbeeld.burger.beschikking.jaarbedrag
                    },
                    ToeslagPartner = kotKlantbeeld.burger.toeslagpartner is null ? null : new KlantbeeldPersoonModel
                    {
                        BSN = kotKlantbeeld.burger.toeslagpartner.bsn,
                        Inkomen = kotKlantbeeld.burger.toeslagpartner.inkomen.HasValue ? $"€ {kotKlantbeeld.burger.toeslagpartner.inkomen.Value:N0}" : Resources.Resources.LA104,
                        VolledigeNaam = StringHelper.ToNameCase(kotKlantbeeld.burger.toeslagpartner.volledigeNaam),
                        DoelgroepType = MapDoelgroepType(kotKlantbeeld.burger.toeslagpartner.doelgroepType),
                        DagtaakTypes = new List<DagtaakType>()
                    }
                }
            };

            MapDoelgroepers(kotKlantbeeld, result);
            MapToeslagPartners(kotKlantbeeld, result);
            MapKinderenMetRecht(kotKlantbeeld, result);

            // per deeljaar ga de kinderen en de instellingen af en koppel de gegevens van
            // het kind en de instelling aan de nieuwe structuur
            foreach (var deeljaar in kotKlantbeeld.burger.beschikking.deeljaren)
            {
                // DateTime.Parse uses the current culture and throws on an unparsable date, which
                // aborts the whole build. Both fields must be set here, before MapMaandbedragen
                // and MapDeeljaren run for this deeljaar.
                _startDatum = DateTime.Parse(deeljaar.datumIngang);
                _eindDatum = DateTime.Parse(deeljaar.datumEinde);

                MapMaandbedragen(result, deeljaar);

                foreach (var last in deeljaar.lasten)
                {
                    // Each last belongs to one child, which is looked up or created first so that
                    // its institutions can be attached to it.
                    var kind = MapDeeljaarKinderen(result, last);

                    if (last.instellingen != null && last.instellingen.Any())
                    {
                        // door de abstracte base 'instellingen' is er niet per 
                        // instelling een eigSoort aanwezig, vandaar dat we de kind specifieke
                        // instelling lijst moeten gebruiken

                        foreach (var instelling in last.instellingen)
                        {
                            // MapInstellingen returns the existing model when this child already
                            // had the same idKoi in an earlier deeljaar, so all deeljaren gather
                            // on one model per child and institution.
                            var instellingModel = await MapInstellingen(kind, instelling);
                            MapDeeljaren(last, instelling, instellingModel);
                        }
                    }
                }
            }

            return result;
        }

        private void MapDoelgroepers(KotKlantbeeld kotKlantbeeld, KlantbeeldModel result)
        {
            // Only codes that are defined values of DagtaakType are added; unknown codes are
            // dropped without error. The partner's codes are mapped only when the burger has a
            // current toeslagpartner, the same condition under which CreateKlantbeeldModel built
            // that partner.
            foreach (var dagtaakTypeCode in kotKlantbeeld.burger.dagtaakTypes)
            {
                if (Enum.IsDefined(typeof(DagtaakType), dagtaakTypeCode))
                {
                    result.Burger.DagtaakTypes.Add((DagtaakType)dagtaakTypeCode);
                }
            }

            if (kotKlantbeeld.burger.toeslagpartner != null)
            {
                foreach (var dagtaakTypeCode in kotKlantbeeld.burger.toeslagpartner.dagtaakTypes)
                {
                    if (Enum.IsDefined(typeof(DagtaakType), dagtaakTypeCode))
                    {
                        result.Burger.ToeslagPartner.DagtaakTypes.Add((DagtaakType)dagtaakTypeCode);
                    }
                }
            }
        }
        /// <summary>
        /// Several backend codes collapse into one category; for example, 2, 3, 4 and 11 all become
        /// TrajectNaarWerk. Null, and any code not listed below such as 1 or 7, gives None.
        /// </summary>
        private DoelgroepType MapDoelgroepType(int? doelgroepTypeCode)
        {
            if (!doelgroepTypeCode.HasValue)
            {
                return DoelgroepType.None;
            }

            if (doelgroepTypeCode.HasValue)
            {
                switch (doelgroepTypeCode.Value)
                {
                    case 2:  // - reintegratie
                    case 3:  // - werkloosheidsuitkering
                    case 4:  // - algemene bijstand
                    case 11: // - bbz
                        return DoelgroepType.TrajectNaarWerk;

                    case 5:  // participeren
                    case 6:  // - arbeidsvermogen
                        return DoelgroepType.Opleiding;

                    case 8:  // - inburgering
                        return DoelgroepType.Inburgeringscursus;

                    case 9:  // - traject naar werk, 0 uur
                        return DoelgroepType.TrjactNaarWerkViaGemeente;

                    case 10: // - traject naar werk via UWV, 0 uur
                        return DoelgroepType.TrajectNaarWerkViaUwv;
                }
            }

            return DoelgroepType.None;
        }
        private void MapMaandbedragen(KlantbeeldModel result, Deeljaren deeljaar)
        {
            // Consecutive deeljaren with the same monthly amount merge into one period: an entry
            // that ends the day before this deeljaar starts and has the same amount gets its end
            // moved to this deeljaar's end. For example, amounts 500, 500, 600 over three
            // adjoining deeljaren give two entries. SingleOrDefault throws when two entries match.
            var match = result.Burger.Beschikking.Maandbedragen.SingleOrDefault(x => x.EindDatum == _startDatum.AddDays(-1) && x.Bedrag == deeljaar.maandbedrag);
            if (match != null)
            {
                match.EindDatum = _eindDatum;
            }
            else
            {
                result.Burger.Beschikking.Maandbedragen.Add(new KlantbeeldMaandbedragModel { StartDatum = _startDatum, EindDatum = _eindDatum, Bedrag = deeljaar.maandbedrag });
            }
        }
        private void MapToeslagPartners(KotKlantbeeld kotKlantbeeld, KlantbeeldModel klantbeeldModel)
        {
            // er kunnen meerdere toeslagpartners gecodeerd zijn
            // map de toeslagpartners naar een klantbeeldmodel
            // en zet ze in de result property ToeslagPartners, dit is
            // een lijst van verschillende personen die allemaal de 
            // rol toeslagpartner hebben

            var toeslagPartners = kotKlantbeeld.burger.beschikking.deeljaren.Select(x => x.toeslagpartner)
                                                                            .Where(y => y != null)
                                                                            .ToList();

            // in de toeslagpartners lijst zijn de gegevens van
            // de gebruiker zelf weggehaald, deze ook toevoegen, 
            // echter kan het niet direct in de lijst omdat het een
            // ander formaat betreft (klantbeeldpersoonmodel)
            var tpLijst = new List<KlantbeeldPersoonModel> { klantbeeldModel.Burger };

            if (klantbeeldModel.Burger.ToeslagPartner != null)
            {
                tpLijst.Add(klantbeeldModel.Burger.ToeslagPartner);
            }

            // Deeljaar partners come after the burger and the current partner, so the GroupBy
            // below keeps those two when a BSN repeats. Their doelgroep and dagtaak codes are cast
            // directly to the enums, with a null doelgroep code becoming 0.
            tpLijst.AddRange(toeslagPartners.Select(x => new KlantbeeldPersoonModel
            {
                BSN = x.bsn,
                Inkomen = x.inkomen.HasValue ? $"€ {x.inkomen.Value:N0}" : Resources.Resources.LA104,
                VolledigeNaam = StringHelper.ToNameCase(x.volledigeNaam),
                DoelgroepType = (DoelgroepType)(x.doelgroepType ?? 0),
                DagtaakTypes = (x.dagtaakTypes.Any()) ? x.dagtaakTypes.Select(y => (DagtaakType)y).ToList() : new List<DagtaakType>()
            }).ToList());

            // filter distinct personen op hun BSN m.a.w. volgens deze service kun 
            // je slechts 1 mee toeslagpartner hebben, maar het zou natuurlijk kunnen dat je scheid
            // en dan een andere hebben, in dat geval worden beide personen gevonden en daar
            // is dan geen rekening mee gehouden
            var distinctTps = tpLijst.GroupBy(x => x.BSN).Select(y => y.FirstOrDefault()).ToList();

            // assign results to Beschikking model
            klantbeeldModel.Burger.Beschikking.ToeslagPartners = distinctTps;
        }
        private async Task<KlantbeeldInstellingModel> MapInstellingen(KlantbeeldKindModel kind, Instellingen instelling)
        {
            // At most one institution model per idKoi is kept for each child. The first occurrence
            // builds the model and completes it with registration dates from GetInstelling; later
            // occurrences reuse it without a request.
            var instellingModel = kind.Instellingen.SingleOrDefault(x => x.Id == instelling.idKoi);
            if (instellingModel == null)
            {
                // Soort and kinderopvangType are parsed as enum names and fall back to None when
                // they do not match.
                instellingModel = new KlantbeeldInstellingModel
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
                    InstellingSoort = Enum.TryParse(instelling.soort, out KlantbeeldInstellingSoort instellingSoort) ? instellingSoort : KlantbeeldInstellingSoort.None,
                    KinderopvangType = Enum.TryParse(instelling.kinderopvangType, out KlantbeeldKinderopvangType kinderopvangType) ? kinderopvangType : KlantbeeldKinderopvangType.None
                };

                var kinderopvangInstelling = await KlantbeeldService.Instance.GetInstelling(instelling.idKoi, instelling.buitenland);

                if (kinderopvangInstelling != null)
                {
                    // When GetInstelling returns data, an unparsable registration date leaves
                    // DateTime.MinValue, the default out value. A missing or unparsable
                    // deregistration date becomes DateTime.MaxValue, so the registration counts as
                    // open-ended. When it returns null, both dates keep the model's own values.
                    DateTime.TryParse(kinderopvangInstelling.DatumInschrijving, out var inschrijfdatum);
                    var success = DateTime.TryParse(kinderopvangInstelling.DatumUitschrijving, out var uitschrijfdatum);

                    instellingModel.DatumInschrijving = inschrijfdatum;
                    instellingModel.DatumUitschrijving = (success) ? uitschrijfdatum : DateTime.MaxValue;
                }

                kind.Instellingen.Add(instellingModel);
            }

            return instellingModel;
        }
        private void MapKinderenMetRecht(KotKlantbeeld kotKlantbeeld, KlantbeeldModel result)
        {
            // Every child with a right must have a birth date that DateTime.TryParse accepts in
            // the current culture. The first one that fails throws IncompleteKlantbeeldException,
            // which aborts the build and reaches the caller of GetOrRefreshKlantbeeld.
            if (kotKlantbeeld.burger.kinderen != null && kotKlantbeeld.burger.kinderen.Any())
            {
                foreach (var kind in kotKlantbeeld.burger.kinderen)
                {
                    if (DateTime.TryParse(kind.geboortedatum, out var geboorteDatum))
                    {
                        result.Burger.Beschikking.Kinderen.Add(new KlantbeeldKindModel
                        {
                            BSN = kind.bsn,
                            VolledigeNaam = StringHelper.ToNameCase(kind.volledigeNaam),
                            Geboortedatum = geboorteDatum,
                        });
                    }
                    else
                    {
                        throw new IncompleteKlantbeeldException();
                    }
                }
            }
        }
        private KlantbeeldKindModel MapDeeljaarKinderen(KlantbeeldModel result, Lasten last)
        {
            // A child from the lasten that is not yet in the list, matched by BSN, is added under
            // the same birth date rule. SingleOrDefault throws when Kinderen holds two children
            // with this BSN.
            var kind = result.Burger.Beschikking.Kinderen.SingleOrDefault(x => x.BSN == last.kind.bsn);
            if (kind == null)
            {
                if (DateTime.TryParse(last.kind.geboortedatum, out var geboorteDatum))
                {
                    kind = new KlantbeeldKindModel
                    {
                        BSN = last.kind.bsn,
                        VolledigeNaam = StringHelper.ToNameCase(last.kind.volledigeNaam),
                        Geboortedatum = geboorteDatum,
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
        private void MapDeeljaren(Lasten last, Instellingen instelling, KlantbeeldInstellingModel instellingModel)
        {
            // An entry is reused only when the institution already has one with this deeljaar's
            // start date and the same hourly price; otherwise each deeljaar adds its own entry.
            // Unlike MapMaandbedragen, adjoining deeljaren are not merged.
            var match = instellingModel.Deeljaren.SingleOrDefault(x => x.IngangsDatum == _startDatum && x.Uurtarief == instelling.uurprijs);
            if (match != null)
            {
                match.EindDatum = _eindDatum;
            }
            else
            {
                var instellingDeeljaar = new KlantbeeldInstellingDeeljaarModel
                {
                    AantalUren = instelling.aantalUrenOpvang,                                                                             // van instelling in (deel)jaar
                    Uurtarief = instelling.uurprijs,                                                                                      // van instelling in (deel)jaar
                    OpvangType = Enum.TryParse(instelling.kinderopvangType, out KlantbeeldKinderopvangType kinderopvangType) ? kinderopvangType : KlantbeeldKinderopvangType.None,
                    EindDatum = _eindDatum,
                    IngangsDatum = _startDatum,
                    Id = instelling.idKoi
                };

                // The capped hours, price and text come from the first lastPerOpvangvormEnSoort
                // whose soort and opvangvorm strings equal the institution's exactly; when none
                // matches, the capped fields are left unset.
                if (last.lastPerOpvangvormEnSoort != null && last.lastPerOpvangvormEnSoort.Any())
                {
                    var theLast = last.lastPerOpvangvormEnSoort.FirstOrDefault(x => x.instellingsoort == instelling.soort && x.opvangVorm == instelling.kinderopvangType);
                    if (theLast != null)
                    {
                        instellingDeeljaar.AantalUrenAfgetopt = theLast.totaalUrenOpvangPerVormEnSoort;
                        instellingDeeljaar.UurtariefAfgetopt = theLast.gemiddeldeUurprijs;
                        instellingDeeljaar.Aftoppingstekst = SetAftoppingstekst(theLast);
                    }
                }

                instellingModel.Deeljaren.Add(instellingDeeljaar);
            }
        }

        /// <summary>
        /// Picks one of three texts depending on which limits were capped: only the average hourly
        /// price, only the total hours, or both; no flag set gives null. Soorten other than
        /// Kindercentrum and Gastouderopvang keep empty texts, so with a flag set they get an empty
        /// string.
        /// </summary>
        private string SetAftoppingstekst(LastPerOpvangvormEnSoort last)
        {
            string prijs = string.Empty;
            string uren = string.Empty;
            string both = String.Empty;

            // Kindercentrum
            if (last.instellingsoort == "Kindercentrum")
            {
                // Kindercentrum uses AF001 to AF003 and Gastouderopvang uses AF004 to AF006, with
                // the price in the current culture's N format, two decimals. For example, with
                // only the price flag set, a Kindercentrum gets AF001 filled with the average
                // price.
                prijs = $"{string.Format(Resources.Resources.AF001, last.gemiddeldeUurprijs.ToString("N"))}";
                uren = $"{string.Format(Resources.Resources.AF002, last.totaalUrenOpvangPerVormEnSoort)}";
                both = $"{string.Format(Resources.Resources.AF003, last.totaalUrenOpvangPerVormEnSoort, last.gemiddeldeUurprijs.ToString("N"))}";
            }



            // Gastouderopvang
            else if (last.instellingsoort == "Gastouderopvang")
            {
                prijs = $"{string.Format(Resources.Resources.AF004, last.gemiddeldeUurprijs.ToString("N"))}";
                uren = $"{string.Format(Resources.Resources.AF005, last.totaalUrenOpvangPerVormEnSoort)}";
                both = $"{string.Format(Resources.Resources.AF006, last.totaalUrenOpvangPerVormEnSoort, last.gemiddeldeUurprijs.ToString("N"))}";
            }

            // Kinderopvang aftoppingstekst
            if (last.indicatieGemiddeldeUurprijsAfgetopt && !last.indicatieTotaalurenOpvangAfgetopt)
            {
                return prijs;
            }
            else if (!last.indicatieGemiddeldeUurprijsAfgetopt && last.indicatieTotaalurenOpvangAfgetopt)
            {
                return uren;
            }
            else if (last.indicatieGemiddeldeUurprijsAfgetopt && last.indicatieTotaalurenOpvangAfgetopt)
            {
                return both;
            }

            return null;
        }
    }
}
