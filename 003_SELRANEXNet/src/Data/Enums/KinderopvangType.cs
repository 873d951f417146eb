namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// Enumeration containing the type of childcare.
    /// </summary>
    public enum KinderopvangType
    {
        /// <summary>
        /// Childcare of type: Dagopvang
        /// </summary>
        Dagopvang = 0,

        /// <summary>
        /// Childcare of type: Buitenschoolseopvang
        /// </summary>
        BuitenschoolseOpvang = 1,

        /// <summary>
        /// Childcare of unknown type.
        /// </summary>
        Unknown = 2,

        /// <summary>
        /// These aliases share values with Unknown and Dagopvang, so Kdv, DagopvangPeuterspeelzaal
        /// and Dagopvang compare equal.
        /// </summary>
        Onbekend = Unknown,

        Kdv = Dagopvang,

        DagopvangPeuterspeelzaal = Dagopvang
    }
}
