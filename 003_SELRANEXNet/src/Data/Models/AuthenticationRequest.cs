using Newtonsoft.Json;

namespace SELRANEX.Net.Data.Models
{
    //{"appId":"<<AppId>>", "appInstance":"<<generated-uuid>>", "signedAccessCode":"<<signedAccessCode>>"}
    public class AuthenticationRequest
    {
        /// <summary>
        /// Identifies the type of the App.
        /// Gets an hardcoded value.
        /// Required
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// Identifies the instance of the App (for a particular person).
        /// Text with exact 64 characters.
        /// Required
        /// </summary>
        public string AppInstance { get; set; }

        /// <summary>
        /// Signed version of the access code.
        /// </summary>
        public string SignedAccessCode { get; set; }
    }
}
