using SELRANEX.Net.Data.Enums;

namespace SELRANEX.Net.Data.Models
{
    //{"state":0, "errorMessage":"invalid accessCode"}
    public class EnrollmentChallengeResponse
    {
        /// <summary>
        /// 'pending' (the user key was sent, but the access code was not signed yet)
        /// ‘challenged’ (the user key and the signed access code was sent and confirmation is required from the user)
        /// ‘completed’ (the user key and the signed access code was sent and the user confirmation was (not) required
        /// </summary>
        public EnrollmentStatus State { get; set; }

        /// <summary>
        /// False - de registratie is voltooid.
        /// Dit maakt het mogelijk om autorisatieverzoeken te doen. De app kan nu met de server communiceren
        /// True - Er is gebruikersbevestiging vereist. Stuur "poll" over 5 seconden terug naar de server.
        /// één of twee keer negeren . In totaal 5 pogingen vervolgens wordt een fout getoond.
        /// </summary>
        public bool RequiresConfirmation { get; set; }

        /// <summary>
        /// When state is completed, ErrorMessage contains the error context.
        /// String
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
