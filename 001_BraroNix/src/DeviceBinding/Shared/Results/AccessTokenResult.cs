namespace BraroNix.DeviceBinding.Shared.Results
{
    /// <summary>
    /// Public result pairing a JsonWebToken with the State reported for it.
    /// </summary>
    public class AccessTokenResult
    {
        /// <summary>
        /// Gets or sets JsonWebToken
        /// </summary>
        public string JsonWebToken { get; set; }

        /// <summary>
        /// Gets or sets State.
        /// </summary>
        public State State { get; set; }
    }
}
