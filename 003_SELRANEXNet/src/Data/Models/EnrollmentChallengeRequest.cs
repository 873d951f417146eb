/*
 * Plain data holder for an enrollment challenge call: app id, app instance, public key, signed
 * access code and user key, all strings with no validation here.
 */
using Newtonsoft.Json;

namespace SELRANEX.Net.Data.Models
{
    //{"appId":"<<AppId>>","publicKey":"<<publicKey>>", "appInstance":"<<AppInstance>>", "signedAccessCode":"<<SignedAccessCode>>", "userKey":"<<UserKey>>"}    
    public class EnrollmentChallengeRequest
    {
        public string AppId { get; set; }
        
        public string PublicKey { get; set; }
        
        public string AppInstance { get; set; }
        
        public string SignedAccessCode { get; set; }

        public string UserKey { get; set; }
    }
}
