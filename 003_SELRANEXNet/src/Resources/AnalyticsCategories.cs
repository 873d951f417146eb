/*
 * Holds constant category names for analytics. Most of them equal their field name. Three of them
 * are composite format strings with a {0} placeholder, meant to be filled through string.Format
 * before use.
 */
namespace SELRANEX.Net.Resources
{
    public static class AnalyticsCategories
    {
        public const string BerichtenMarkeren = "BerichtenMarkeren";
        public const string Onboarding = "Onboarding";
        public const string Diversen = "Diversen";
        public const string WijzigingVerstuurd = "WijzigingVerstuurd";
        public const string Wijzigingen = "Wijzigingen";
        /// <summary>
        /// The field is named Instellingen, but its value is "Overig". Anything matching recorded
        /// categories must look for "Overig".
        /// </summary>
        public const string Instellingen = "Overig";
        public const string Welkom = "Welkom";
        public const string ResetApp = "ResetApp";
        public const string GeenKot = "GeenKot";
        public const string AanvragerOverleden = "AanvragerOverleden";
        public const string Authenticatie = "Authenticatie";
        public const string Jaaroverzicht = "Jaaroverzicht";
        public const string Toeslagen = "Toeslagen";
        public const string InloggenDigid = "InloggenDigid";
        public const string IncompleteKlantbeeld = "IncompleteKlantbeeld";
        public const string HelpInfo = "HelpInfo";
        public const string Meldingen = "Meldingen";
        public const string AppGereset = "AppGereset";
        public const string KantelApparaat = "KantelApparaat";
        public const string DetailsKinderopvang = "DetailsKinderopvang";
        public const string DetailsKgbKinderen = "DetailsKgbKinderen";
        public const string FeedbackPopup = "FeedbackPopup";
        public const string FeedbackPilot = "FeedbackPilot";
        public const string FotoKind = "FotoKind";
        public const string AppDeactivatie = "AppDeactivatie";
        public const string ExterneLink = "ExterneLink";
        public const string RadioButtons = "RadioButtons";
        public const string OpvangJaaroverzicht = "OpvangJaaroverzicht";
        public const string IsPilotGebruiker = "IsPilotGebruiker";
        /// <summary>
        /// This is a format string, not a finished label. For example,
        /// string.Format(IsPilotGebruikerMetWaarde, true) gives "IsPilotGebruiker: True". Calling
        /// string.Format with no argument throws a FormatException, because {0} has nothing to fill
        /// it.
        /// </summary>
        public const string IsPilotGebruikerMetWaarde = "IsPilotGebruiker: {0}";
        public const string Overzicht = "Overzicht";
        public const string Notificaties = "Notificaties";
        /// <summary>
        /// The value passed in is put after a single space. For example,
        /// string.Format(BetaalDatumNotificaties, "Aan") gives "BetaalDatumNotificaties Aan".
        /// </summary>
        public const string BetaalDatumNotificaties = "BetaalDatumNotificaties {0}";
        public const string ToeslagNotificaties = "ToeslagNotificaties {0}";
        public const string WhatsNew = "WhatsNew";
    }
}
