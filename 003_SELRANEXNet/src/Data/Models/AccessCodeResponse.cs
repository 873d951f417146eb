using Newtonsoft.Json;

namespace SELRANEX.Net.Data.Models
{
    //{"accessCode":"<<accessCode>>", "state":1}
    public class AccessCodeResponse
    {
        /// <summary>
        /// The one time access code, which will be valid for 30 minutes and can be signed with a Private Key of an enrolled App instance (PKI technology) and sent as SignedAccessCode to Authenticate.
        /// Text is Base64.
        /// </summary>
        public string AccessCode { get; set; }

        /// <summary>
        /// State is 1 when the request is valid and 0 in case of invalid request parameters. ErrorMessage contains the error context.
        /// Integer – 0..1
        /// </summary>
        public int State { get; set; }
    }
}
