namespace SELRANEX.Net.Services.Klantbeeld
{
    /// <summary>
    /// The calendar months carry their month number (ToMonthNumber casts), followed by the November
    /// payment and the value for a month that is not known.
    /// </summary>
    public enum Month
    {
        UnknownMonth = 0,
        Januari = 1,
        Februari = 2,
        Maart = 3,
        April = 4,
        Mei = 5,
        Juni = 6,
        Juli = 7,
        Augustus = 8,
        September = 9,
        Oktober = 10,
        November = 11,
        December = 12,
        Novemberuitkering = 13
    }
}
