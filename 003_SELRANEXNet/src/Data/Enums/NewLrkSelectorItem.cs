namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// Enumeration containing the different lrk states in the <see cref="NewLrkSelector"/>.
    /// </summary>
    public enum NewLrkSelectorItem
    {
        /// <summary>
        /// Forgotten is 0, so it is also what an unset value reads as.
        /// </summary>
        Forgotten = 0,
        UnknownLrk = 1,
    }
}
