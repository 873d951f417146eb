using Newtonsoft.Json;

namespace SELRANEX.Net.Data.Models
{
    //{"jsonWebToken":"<<JWT>>","message"??: "<<this->message">>", "state":1}
    public class AuthenticationResponse
    {
        /// <summary>
        /// Token returned by authentication; check State before using it.
        /// </summary>
        public string JsonWebToken { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// State is 1 when the request is valid and 0 in case of invalid request parameters.
        /// Integer – 0..1
        /// </summary>
        public int State { get; set; }
    }
}
