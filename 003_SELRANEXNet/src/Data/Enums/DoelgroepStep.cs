namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// Used to determine the step inside a <see cref="Dagtaak">Daytask</see> information flow.
    /// </summary>
    public enum DoelgroepStep
    {
        /// <summary>
        /// Values run from 0 to 5 in order, and Ingangsdatum is the default.
        /// </summary>
        Ingangsdatum = 0,
        StartWerkDatum = 1,
        InkomenNaWerken = 2,
        InkomenGeenWerk = 3,
        WerkVraag = 4,
        InkomenVeranderdVraag = 5
    }
}
