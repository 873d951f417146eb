/*
 * Identifies the edit flow in use, with explicit values from 0 to 14.
 */
namespace SELRANEX.Net.Data.Enums
{
    public enum EditFlow
    {
        ActieberichtInkomenWijzigen = 0,
        ActieberichtDoelgroepStoppen = 1,
        ActieberichtOpvanglasten = 2,
        ActieberichtOpvanglocatie = 3,
        ActieberichtOpvangStoppen = 4,
        DoelgroepStoppen = 5,
        GaatNaarBasisschool = 6,
        InkomenWijzigen = 7,
        OpvangTijdelijkStoppen = 8,
        OpvangStoppen = 9,
        OpvangWijzigen = 10,
        OpvangStarten = 11,
        NieuweOpvangInBasisschoolFlow = 12,
        AdviserenOverKoiLeveringFlow = 13,
        OpvangStartenVanuitAdviesFlow = 14,
        /// <summary>
        /// The last four names are aliases that share a value with an earlier member; for example,
        /// Opvang is 10, like OpvangWijzigen. A switch cannot list both names, and ToString on such
        /// a value may return either one.
        /// </summary>
        Default = ActieberichtInkomenWijzigen,
        Actiebericht = ActieberichtOpvanglasten,
        Opvang = OpvangWijzigen,
        OpvangToevoegen = OpvangStarten
    }
}
