using Newtonsoft.Json;

namespace SELRANEX.Net.Data.Models
{
    // Voorbeeld: {"appId":"<<AppId>>", "appInstance":"<<generated-uuid>>"}
    public class AccessCodeRequest
    {
        /// <summary>
        /// Identifies the type of the App.
        /// Text with maximum 50 characters.
        /// Required
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// Identifies the instance of the App (for a particular person).
        /// Text with exact 64 characters.
        /// Required
        /// </summary>
        public string AppInstance { get; set; }
    }
}
