/*
 * Mutable settings bag of strings and booleans covering identifiers, images, links, titles, four
 * colours, app details, paths and host addresses. It has no validation or behaviour of its own, so
 * whatever code fills it decides which values are present.
 */
namespace SELRANEX.Net.Model
{
    public class InstallationConfig
    {
        public InstallationConfig()
        {
        }

        public string MelmetecPrefix { get; set; }
        public string IDEventbase { get; set; }
        public string BaseImageName { get; set; }
        public string ExternalLink { get; set; }
        /// <summary>
        /// Boolean switches default to false, so each one stays off unless explicitly set.
        /// </summary>
        public bool BackendBarcode { get; set; }
        public string DefaultImage { get; set; }
        public bool HideMenuIfAccessControl { get; set; }
        public bool HideParticipantNumber { get; set; }
        public bool SloganWhite { get; set; }
        public string ImageUrl { get; set; }
        public string NavigationUrl { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        /// <summary>
        /// Colours are kept as plain strings; no format is checked here.
        /// </summary>
        public string ColorPrimary { get; set; }
        public string ColorSecondary { get; set; }
        public string ColorThird { get; set; }
        public string ColorFourth { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppDescription { get; set; }
        /// <summary>
        /// Paths, domain and hosts are unvalidated strings and stay null when not supplied.
        /// </summary>
        public string RelativePath { get; set; }
        public string Domain { get; set; }
        public string HostHandy { get; set; }
        public string HostServiceSelranex { get; set; }
        public string HostServiceDeeljaren { get; set; }
        public string FirebaseId { get; set; }
        public string Package { get; set; }

    }
}
