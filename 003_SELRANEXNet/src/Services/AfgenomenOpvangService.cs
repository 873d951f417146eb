/*
 * Loads and caches two kinds of childcare data from AfgenomenOpvangDataService: whether the user
 * takes part in the pilot, and the taken childcare hours per year. The Get methods return the
 * cached value and call their Refresh counterpart only on a cache miss. The Refresh methods catch
 * every exception, report it as false and may show an alert. Separately, the service tracks the
 * latest month read per child, koo and year in HardwareValueStorage, and provides static helpers
 * for turning monthly data into lookups.
 */
using BraroNix.Security;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Data.Models.Exceptions;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Klantbeeld;
using SELRANEX.Net.View.Pages.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SELRANEX.Net.Services
{
    public class AfgenomenOpvangService
    {
        #region Public members

        /// <summary>
        /// Lazily created shared instance, so every caller works with the same per-year cache and
        /// pilot flag.
        /// </summary>
        public static AfgenomenOpvangService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AfgenomenOpvangService();
                }
                return _instance;
            }
        }
        private static AfgenomenOpvangService _instance;

        /// <summary>
        /// Returns true only when the data service answered; on any failure _isPilotDeelnemer keeps
        /// whatever value it had before.
        /// </summary>
        public async Task<bool> RefreshIsPilotDeelnemerAsync(bool maskErrors)
        {
            try
            {
                _isPilotDeelnemer = await AfgenomenOpvangDataService.Instance.IsPilotDeelnemerAsync();
                return true;
            }
            catch (NoConnectionException e)
            {
                // maskErrors suppresses the alert, so background refreshes can fail silently while
                // the false result still reports the failure.
                if (!maskErrors)
                {
                    await Dialogs.AlertAsync(Resources.Resources.FO018, Resources.Resources.FO019, Resources.Resources.KN010);
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                // User will be logged out. Do nothing  
                return false;
            }
            catch (Exception e)
            {
                if (!maskErrors)
                {
                    await Dialogs.AlertAsync(Resources.Resources.FO023, Resources.Resources.FO009, Resources.Resources.KN005);
                }
                return false;
            }
        }
        public async Task<bool?> GetIsPilotDeelnemerAsync(bool maskErrors)
        {
            if (_isPilotDeelnemer != null)
            {
                return _isPilotDeelnemer;
            }
            // The refresh result is ignored: if it failed and nothing was cached, null is
            // returned, and the next call tries again.
            await RefreshIsPilotDeelnemerAsync(maskErrors);
            return _isPilotDeelnemer;
        }	

        /// <summary>
        /// The cache is only touched after the await succeeds, so a failed refresh leaves the
        /// previously cached year intact.
        /// </summary>
        public async Task<bool> RefreshAfgenomenOpvangForYear(int year, bool maskErrors)
        {
            try
            {
                var result = await AfgenomenOpvangDataService.Instance.GetAfgenomenOpvangAsync(year);
                // Remove on a missing key does nothing, and Add would throw on an existing key, so
                // this pair replaces or inserts the entry.
                _cachedAfgenomenOpvangByYear.Remove(year);
                _cachedAfgenomenOpvangByYear.Add(year, result);
                return true;
            }
            catch (NoConnectionException e)
            {
                if (!maskErrors)
                {
                    await Dialogs.AlertAsync(Resources.Resources.FO018, Resources.Resources.FO019, Resources.Resources.KN010);
                }
                return false;
            }
            catch (KeyNotFoundException)
            {
                // No data for this year
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                // User will be logged out. Do nothing 
                return false;
            }
            catch (Exception e)
            {
                if (!maskErrors)
                {
                    await Dialogs.AlertAsync(Resources.Resources.FO023, Resources.Resources.FO009, Resources.Resources.KN005);
                }
                return false;
            }
        }
        /// <summary>
        /// A miss refreshes with maskErrors false, so connection and general errors show an alert
        /// here. A year with no data returns null and is fetched again on the next call.
        /// </summary>
        public async Task<AfgenomenOpvangGegevensModel> GetAfgenomenOpvangForYear(int year)
        {
            // Return cached list if it's there
            if (_cachedAfgenomenOpvangByYear.ContainsKey(year))
            {
                return _cachedAfgenomenOpvangByYear[year];
            }

            // Get childcare
            await RefreshAfgenomenOpvangForYear(year, false);

            // Return the result
            return _cachedAfgenomenOpvangByYear.ContainsKey(year) ? _cachedAfgenomenOpvangByYear[year] : null;
        }
        
        /// <summary>
        /// Builds month-to-hours pairs for months that have an entry. Months without an entry are
        /// left out rather than set to zero, and a null list gives an empty dictionary.
        /// </summary>
        public static Dictionary<Month, double> ConvertToDictionary(List<MaandGegevens> kooJaarovericht)
        {
            var dictionary = new Dictionary<Month, double>();

            if (kooJaarovericht == null)
            {
                return dictionary;
            }

            foreach (var month in MonthExtensions.GetExistingMonths())
            {
                // Only the first entry for a month counts: two entries for month 3 with 10 and 5
                // hours put 10 in the dictionary.
                var kantoorMonth = kooJaarovericht.FirstOrDefault(x => x.Maandnummer == month.ToMonthNumber());
                if (kantoorMonth != null)
                {
                    dictionary.Add(month, kantoorMonth.AfgenomenOpvanguren);
                }
            }

            return dictionary;
        }
        /// <summary>
        /// True when the month's entries span more than one KinderopvangSoort. For example, two
        /// entries for month 4 of the same soort form one group and give false; entries of two
        /// different soorts give true.
        /// </summary>
        public bool MonthHasMultipleLinesOfDataWithDiffTypesForGastouder(int monthToCheck, List<MaandGegevens> kooJaaroverzicht)
        {
            if (kooJaaroverzicht == null)
            {
                return false;
            }

            var monthsWithMultipleData = kooJaaroverzicht.Where(x => x.Maandnummer == monthToCheck).GroupBy(x => x.KinderopvangSoort);
            if (monthsWithMultipleData != null && monthsWithMultipleData.Count() > 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps one record per child, koo and year holding the highest month read. The whole list
        /// is read, updated and written back on each call.
        /// </summary>
        public void MarkAfgenomenOpvangAsRead(string childBsn, string kooId, int year, int month)
        {
            // Get already read Afgenomen Opvang periods
            var lastReadKooMonths = new List<AfgenomenUrenKooPeriodeInfo>();
            if (HardwareValueStorage.TryGetValue<AfgenomenUrenKooPeriodeInfo[]>("KeyLastReadKooMonth", AppSettings.KeyChainPassword, out var resLastReadKooMonth))
            {
                lastReadKooMonths.AddRange(resLastReadKooMonth);
            }

            // Check if this one was read before, update if needed
            var item = lastReadKooMonths.FirstOrDefault(x => x.ChildBsn == childBsn && x.KooId == kooId && x.Year == year);
            if (item != null)
            {
                // The stored month only moves forward: with 5 stored, marking 3 keeps 5 and
                // marking 7 stores 7.
                if (item.Month < month)
                {
                    item.Month = month;
                }
            }
            else
            {
                // Add new period info
                lastReadKooMonths.Add(new AfgenomenUrenKooPeriodeInfo(childBsn, kooId, year) { Month = month });
            }

            // Save the result
            HardwareValueStorage.SetValue("KeyLastReadKooMonth", AppSettings.KeyChainPassword, lastReadKooMonths.ToArray());
        }
        /// <summary>
        /// A stored month covers itself and every earlier month. With month 5 stored, asking for 3
        /// or 5 gives true and 6 gives false. Empty ids, a zero year or month, or nothing stored
        /// give false.
        /// </summary>
        public bool HasAfgenomenOpvangBeenRead(string childBsn, string kooId, int year, int month)
        {
            // Invalid parameter(s)
            if (string.IsNullOrWhiteSpace(childBsn) ||
                string.IsNullOrWhiteSpace(kooId) ||
                year == 0 ||
                month == 0)
            {
                return false;
            }

            // Get already read Afgenomen Opvang periods
            if (HardwareValueStorage.TryGetValue<AfgenomenUrenKooPeriodeInfo[]>("KeyLastReadKooMonth", AppSettings.KeyChainPassword, out var resLastReadKooMonth))
            {
                // Check if the input params fall in the criteria
                return resLastReadKooMonth.Any(x =>
                    x.ChildBsn == childBsn && 
                    x.KooId == kooId && 
                    x.Year == year && 
                    x.Month >= month);
            }

            return false;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Keyed by year. It lives only in memory for the lifetime of the shared instance.
        /// </summary>
        private readonly Dictionary<int, AfgenomenOpvangGegevensModel> _cachedAfgenomenOpvangByYear = new Dictionary<int, AfgenomenOpvangGegevensModel>();

        /// <summary>
        /// Null means not yet loaded successfully, which is what triggers a fetch in
        /// GetIsPilotDeelnemerAsync.
        /// </summary>
        private bool? _isPilotDeelnemer;

        #endregion
    }
}
