namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// Hours correct state used in the <see cref="CorrectHoursSelector"/>.
    /// </summary>
    public enum CorrectHoursSelectorItem
    {
        /// <summary>
        /// BurgerGelijk is 0, so an unset value reads as BurgerGelijk.
        /// </summary>
        BurgerGelijk = 0,
        OpvangGelijk = 1,
        IDontKnow = 2,
    }
}
