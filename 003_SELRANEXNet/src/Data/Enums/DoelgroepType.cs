/*
 * Doelgroep kinds with explicit codes; InDetermination implicitly gets 12, and Geen equals None
 * (0).
 */
namespace SELRANEX.Net.Data.Enums
{
    public enum DoelgroepType
    {
        None = 0,
        Opleiding = 5,
        Inburgeringscursus = 8,
        TrjactNaarWerkViaGemeente = 9,
        TrajectNaarWerkViaUwv = 10,
        TrajectNaarWerk = 11,
        InDetermination,
        Geen = None
    }
}
