namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// State of the pincode
    /// </summary>
    public enum PincodeState
    {
        /// <summary>
        /// The state has not been set an app is starting/refreshing
        /// </summary>
        Undefined,
        /// <summary>
        /// PincodeOpgeven
        /// </summary>
        PincodeOpgeven,
        /// <summary>
        /// Pincode Onjuist
        /// </summary>
        PincodeOnjuist,
        /// <summary>
        /// Unknown error
        /// </summary>
        OnbekendeFout,
        /// <summary>
        /// Laatste poging naar invoer pincode
        /// </summary>
        LaatstePoging
    }
}
