namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// The available types of toeslagen.
    /// </summary>
    public enum Toeslag
    {
        /// <summary>
        /// Zorgtoeslag
        /// </summary>
        Zorgtoeslag = 0,

        /// <summary>
        /// Huurtoeslag
        /// </summary>
        Huurtoeslag = 1,

        /// <summary>
        /// Kindgebondenbudget
        /// </summary>
        KindgebondenBudget = 2,

        /// <summary>
        /// Kinderopvangtoeslag
        /// </summary>
        Kinderopvangtoeslag = 3,
    }
}
