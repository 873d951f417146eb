namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// Enumeration containing the type of Childcare organization.
    /// </summary>
    public enum InstellingSoort
    {
        /// <summary>
        /// Childcare type: Kindercentrum / Daycare.
        /// </summary>
        Kindercentrum = 0,

        /// <summary>
        /// Childcare type: Gastouder / Childcarer(home).
        /// </summary>
        Gastouderopvang = 1,

        /// <summary>
        /// InstellingSoort is unknown.
        /// </summary>
        Unknown = 2,

        /// <summary>
        /// These members are aliases that share a value with Unknown or Gastouderopvang. ToString
        /// on such a value may give either name, so compare values, not names.
        /// </summary>
        Onbekend = Unknown,

        Kinderopvanginstelling = Unknown,

        Gastouder = Gastouderopvang,

        Koinr = Gastouderopvang,
    }
}
