namespace SELRANEX.Net.Services.Backend.ApiModel.ARB
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Refit;

    /// <summary>
    /// ARB Api Interface for PersonalMessages
    /// </summary>
    [Headers("Content-Type: application/json")]
    public interface IPersonalMessages
    {
        /// <summary>
        /// Get the list of personal messages from the backend.
        /// </summary>
        [Get("/personal-messages")]
        Task<List<PersonalMessage>> GetPersonalMessagesAsync();

        /// <summary>
        /// Get a single personal message from the backend.
        /// </summary>
        /// <param name="id">The id.</param>
        [Get("/personal-messages/{id}")]
        Task<PersonalMessage> GetPersonalMessageAsync([AliasAs("id")] int id);

        /// <summary>
        /// Mark the personal message as Read.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="dummy">This is needed for the framework as the body is empty</param>
        /// <returns>Returns the PersonalMessage object</returns>
        [Patch("/personal-messages/{id}/mark-as-read")]
        Task<PersonalMessage> MarkAsReadAsync([AliasAs("id")] int id, [Body]string dummy = "{}");

        /// <summary>
        /// Mark the personal message as Unread.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="dummy">This is needed for the framework as the body is empty</param>
        /// <returns>Returns the PersonalMessage object</returns>
        [Patch("/personal-messages/{id}/mark-as-unread")]
        Task<PersonalMessage> MarkAsUnreadAsync([AliasAs("id")] int id, [Body]string dummy = "{}");
    }
}
