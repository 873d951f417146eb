namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// Type of service costs.
    /// </summary>
    public enum ServiceKostenType
    {
        /// <summary>
        /// Energy costs.
        /// </summary>
        Energiekosten = 0,

        /// <summary>
        /// Cleaning costs.
        /// </summary>
        Schoonmaakkosten = 1,

        /// <summary>
        /// Facility Caretaker costs.
        /// </summary>
        Huismeesterkosten = 2,

        /// <summary>
        /// Reacreational Room costs.
        /// </summary>
        DienstEnRecreatieruimtenKosten = 3,
    }
}
