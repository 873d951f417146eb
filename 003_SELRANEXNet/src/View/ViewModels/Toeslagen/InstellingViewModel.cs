/*
 * Plain settable properties, with no logic or validation, that describe one instelling for a view;
 * until set, strings are null, flags false and enums their zero value.
 */
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.View.Extensions.Extensions;
using SELRANEX.Net.Data.Extensions;

namespace SELRANEX.Net.View.ViewModels.Toeslagen
{
    public class InstellingViewModel
    {
        public string Id { get; set; }
        public string Naam { get; set; }
        public string Adres { get; set; }
        public string Plaats { get; set; }
        public string Land { get; set; }
        public string AdresBuitenland1 { get; set; }
        public string AdresBuitenland2 { get; set; }
        public string AdresBuitenland3 { get; set; }
        public string A11yMeerInfoNaam { get; set; }

        /// <summary>
        /// Nothing in the class keeps these three flags consistent with each other, so callers must
        /// set each one.
        /// </summary>
        public bool HasNewKooAfgenomenOpvang { get; set; }
        public bool HasDifferencesKooAfgenomenOpvangAndKlantBeeld { get; set; }
        public bool IsUnknownInKlantBeeld { get; set; }

        /// <summary>
        /// An unset enum property holds zero, which may not be a named member.
        /// </summary>
        public KlantbeeldInstellingSoort InstellingSoort { get; set; }
        public KlantbeeldKinderopvangType OpvangType { get; set; }
    }
}
