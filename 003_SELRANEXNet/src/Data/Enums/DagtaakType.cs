namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// Enumeration containing the different types of daytask or the situation.
    /// </summary>
    public enum DagtaakType
    {
        /// <summary>
        /// No member has the value 0, so a default DagtaakType matches no named value.
        /// </summary>
        Loondienst = 1,

        Onderneming = 2,

        OndernemingToeslagpartner = 3,

        OverigWerk = 5
    }
}
