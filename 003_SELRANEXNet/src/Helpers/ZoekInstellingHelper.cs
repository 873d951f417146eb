/*
 * Looks up childcare institutions from several sources. ZoekInstelling parses the id, answers from
 * a static cache, or fetches from KotKlantbeeldService and maps and caches the result.
 * FindOrCreateInstellingModel first searches the loaded klantbeeld for the child and institution,
 * then falls back to CreateMockInstellingModel, which returns a model with the requested id, a
 * resource name when none is known, and Unknown enums when the lookup fails.
 */
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Klantbeeld;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SELRANEX.Net.Helpers
{
    public static class ZoekInstellingHelper
    {
        /// <summary>
        /// Keyed by the parsed integer, so "007" and "7" share an entry; it lives for the whole
        /// process and holds only found institutions.
        /// </summary>
        private static readonly Dictionary<int, KotKlantbeeldInstellingModel> _cachedGevondenInstelling = new Dictionary<int, KotKlantbeeldInstellingModel>();

        public static async Task<KotKlantbeeldInstellingModel> ZoekInstelling(string koiId)
        {
            if (string.IsNullOrWhiteSpace(koiId))
            {
                return null;
            }

            // A non-numeric id throws FormatException here.
            var idKoi = int.Parse(koiId);

            if (_cachedGevondenInstelling.ContainsKey(idKoi))
            {
                return _cachedGevondenInstelling[idKoi];
            }

            // Misses are not cached, so an unknown id is fetched again on each call.
            var gevondenInstelling = await KotKlantbeeldService.Instance.GetInstelling(koiId, false);
            if (gevondenInstelling != null)
            {
                var model = new KotKlantbeeldInstellingModel
                {
                    Naam = gevondenInstelling.Naam,
                    Id = gevondenInstelling.IdKoi,
                    Adres = gevondenInstelling.Straat,
                    Plaats = gevondenInstelling.Plaats,
                    Land = gevondenInstelling.Land,
                    InstellingSoort = System.Enum.TryParse(gevondenInstelling.Soort, out Data.Enums.InstellingSoort s) ? s : Data.Enums.InstellingSoort.Unknown,
                    KinderopvangType = System.Enum.TryParse(gevondenInstelling.KinderopvangType, out Data.Enums.KinderopvangType t) ? t : Data.Enums.KinderopvangType.Unknown,
                };

                _cachedGevondenInstelling[idKoi] = model;

                return model;
            }

            return null;
        }

        /// <summary>
        /// Matches the child by BSN and the institution by IdKoi; the result is null when the data,
        /// the child or the institution is absent.
        /// </summary>
        public static Data.Models.Toeslagen.KOInstelling TryFindInstellingFromKooGegevens(AfgenomenUrenKooPeriodeInfo afgenomenUrenKooPeriodeInfo)
        {
            //try find it in KOO
            return AfgenomenOpvangDataService.Instance.AfgenomenOpvangGegevens?.Kinderen
                ?.Find(x => x.Bsn.Equals(afgenomenUrenKooPeriodeInfo.ChildBsn))?.Instellingen
                ?.Find(x => x.IdKoi.Equals(afgenomenUrenKooPeriodeInfo.KooId));
        }

        public static KotKlantbeeldInstellingModel TryFindInstellingFromKlantbeeld(string kooId, string childBsn)
        {
            // Matches the child by BSN and the institution by Id in the loaded klantbeeld, giving
            // null when a level is missing.
            return KotKlantbeeldService.Instance.KotKlantbeeld.Burger?.Beschikking?.Kinderen
                ?.FirstOrDefault(x => x.BSN.Equals(childBsn))?.Instellingen
                ?.FirstOrDefault(x => x.Id.Equals(kooId));
        }

        public static async Task<KotKlantbeeldInstellingModel> CreateMockInstellingModel(string kooId)
        {
            //try find the instelling 
            var instelling = await ZoekInstelling(kooId);

            // LA302 is the name used when the lookup failed or returned a blank name.
            var definitiefInstellingNaam = string.IsNullOrWhiteSpace(instelling?.Naam) ? Resources.Resources.LA302 : instelling.Naam;

            if (instelling == null)
            {
                return new KotKlantbeeldInstellingModel
                {
                    Id = kooId,
                    KinderopvangType = Data.Enums.KinderopvangType.Unknown,
                    InstellingSoort = Data.Enums.InstellingSoort.Unknown,
                    Naam = definitiefInstellingNaam
                };
            }
            return new KotKlantbeeldInstellingModel {Id = kooId, KinderopvangType = instelling.KinderopvangType, InstellingSoort = instelling.InstellingSoort, Naam = definitiefInstellingNaam};
        }

        public static async Task<object> FindOrCreateInstellingModel(string kooId, string childBsn)
        {
            // ?? awaits the fallback only when the klantbeeld lookup returns null; the cast to
            // object matches the declared return type.
            return (TryFindInstellingFromKlantbeeld(kooId, childBsn) ?? await CreateMockInstellingModel(kooId) as object);
        }
    }
}
