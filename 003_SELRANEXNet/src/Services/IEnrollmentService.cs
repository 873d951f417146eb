namespace SELRANEX.Net.Services
{
    using System.Threading.Tasks;

    using SELRANEX.Net.Data.Models;

    /// <summary>Defines the contract for <see cref="IEnrollmentService"/></summary>
    public interface IEnrollmentService
    {
        #region Public Methods and Operators

        /// <summary>Sends the enrollment challenge.</summary>
        /// <param name="request">The request.</param>
        /// <returns>Returns a <see cref="Task"/> of type <see cref="EnrollmentChallengeResponse"/>.</returns>
        Task<EnrollmentChallengeResponse> SendEnrollmentChallenge(EnrollmentChallengeRequest request);

        #endregion
    }
}
