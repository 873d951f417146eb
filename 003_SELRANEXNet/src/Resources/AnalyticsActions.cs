/*
 * Holds constant action labels for analytics. Most labels are used exactly as written, and most
 * equal their field name; the exceptions are noted at their fields. Because the fields are const,
 * each value is copied into the calling code when that code is compiled. A changed value therefore
 * only shows up in callers that are rebuilt, and any recorded data that matches on the old text
 * will no longer line up with it. Nothing here is computed or kept as state.
 */
using System.Security.Cryptography;

namespace SELRANEX.Net.Resources
{
    public static class AnalyticsActions
    {
        public const string MarkeerAlsGelezen = "MarkeerAlsGelezen";
        public const string MarkeerAlsOngelezen = "MarkeerAlsOngelezen";
        public const string Afwijzing = "Afwijzing";
        public const string BetaaldatumSwitch = "BetaaldatumSwitch";
        public const string VerzamelenStatistieken = "VerzamelenStatistieken";
        public const string TouchID = "TouchID";
        public const string OrientatieDevice = "OrientatieDevice";
        /// <summary>
        /// Unlike its neighbours, this value is lowercase and hyphenated and does not equal the
        /// field name. Anything that matches recorded labels by text must use "klantbeeld-laden",
        /// not "KlantbeeldLaden".
        /// </summary>
        public const string KlantbeeldLaden = "klantbeeld-laden";
        public const string WelKot = "WelKot";
        public const string Emoji = "Emoji";
        public const string FeedbackText = "FeedbackText";
        /// <summary>
        /// The field name and the stored value are spelled differently, Notifcatie against
        /// Notificatie. A text search for one will not find the other, so trace this label by its
        /// value when looking at recorded data.
        /// </summary>
        public const string MNSNotifcatieSwitch = "MNSNotificatieSwitch";
        public const string VerwijderVanDitToestel = "VerwijderVanDitToestel";
        public const string VerwijderVanAlleToestellen = "VerwijderVanAlleToestellen";
        public const string OpnieuwInstellen = "OpnieuwInstellen";
        /// <summary>
        /// The five Foto labels share a prefix, one of them for a denied photo permission. Each
        /// value equals its name, so they group together when recorded labels are sorted or
        /// filtered by text.
        /// </summary>
        public const string FotoGebruikt = "FotoGebruikt";
        public const string FotoKiezen = "FotoKiezen";
        public const string FotoMaken = "FotoMaken";
        public const string FotoVerwijderd = "FotoVerwijderd";
        public const string FotoPermissieDenied = "FotoPermissieDenied";
        public const string Meldingen = "Meldingen";
        public const string MeldingenToeslagen = "MeldingenToeslagen";
        public const string HerinneringUitbetaaldatum = "HerinneringUitbetaaldatum";
        public const string GebruikVoiceOver = "GebruikVoiceOver";
        public const string OngelezenBerichten = "OngelezenBerichten";
        public const string VersturenGelukt = "VersturenGelukt";
        public const string VersturenMislukt = "VersturenMislukt";
        public const string WijzigingKooUrenViaWizard = "WijzigingKooUrenViaWizard";
        public const string NotificatiesBijAppOpenen = "NotificatiesBijAppOpenen";
        public const string WatVoorWerkDoetU = "WatVoorWerkDoetU";
        public const string PincodeInvullen = "PincodeInvullen";
        public const string PincodeInstellen = "PincodeInstellen";
        public const string Einddatum = "Einddatum";
        public const string WiltUEinddatumOpgeven = "WiltUEinddatumOpgeven";
        public const string OpvangUrenPerMaand = "OpvangUrenPerMaand";
        public const string RegistratienummerLRK = "RegistratienummerLRK";
        public const string RegistratienummerRBK = "RegistratienummerRBK";
        public const string ServiceKostenInfo = "ServiceKostenInfo";
        public const string EerderMeegeteldInfo = "EerderMeegeteldInfo";
        public const string JaarinkomenInfo = "JaarinkomenInfo";
        public const string RekenhulpInkomen = "RekenhulpInkomen";
        public const string OpensourceLicentie = "OpensourceLicentie";
        public const string DigitaleToegankelijkheid = "DigitaleToegankelijkheid";
        public const string Privacy = "Privacy";
        public const string OverKinderopvangtoeslag = "OverKinderopvangtoeslag";
        public const string ToeslagAanvragen = "ToeslagAanvragen";
        public const string HuurToeslagWijzigen = "HuurToeslagWijzigen";
        public const string Toegankelijkheidsverklaring = "Toegankelijkheidsverklaring";
        public const string Toegankelijkheidsonderzoek = "Toegankelijkheidsonderzoek";
        public const string ContactOpnemenToegankelijkheid = "ContactOpnemenToegankelijkheid";
        /// <summary>
        /// From here through WelkJaarInkomenWijzigen, each value ends in a question mark that the
        /// field name lacks. A label built from the field name, for example with nameof, will not
        /// match the value recorded for these entries.
        /// </summary>
        public const string EinddatumOpgeven = "EinddatumOpgeven?";
        public const string StopNaEinddatumDefinitief = "StopNaEinddatumDefinitief?";
        public const string KindNaarBasisschool = "KindNaarBasisschhool?";
        public const string StoptHuidigeOpvang = "StoptHuidigeOpvang?";
        public const string InkomenVeranderd = "InkomenVeranderd?";
        public const string WerktU = "WerktU?";
        public const string OpvangBinnenland = "OpvangBinnenland?";
        public const string WelkJaarInkomenWijzigen = "WelkJaarInkomenWijzigen?";
        /// <summary>
        /// These three values are whole phrases without a question mark, and each value equals its
        /// field name.
        /// </summary>
        public const string DeUrenVolgensDeOpvangZijnJuist = "DeUrenVolgensDeOpvangZijnJuist";
        public const string DeUrenVolgensDeBurgerZijnJuist = "DeUrenVolgensDeBurgerZijnJuist";
        public const string IkWeetNietWelkeUrenJuistZijn = "IkWeetNietWelkeUrenJuistZijn";
        public const string NogGeenContactGehadMetKOO = "NogGeenContactGehadMetKOO";
        public const string VergetenOpvangOpTeGevenDitWilIkAlsnogDoen = "VergetenOpvangOpTeGevenDitWilIkAlsnogDoen";
        public const string DezeOpvangKenIkNiet = "DezeOpvangKenIkNiet";
        public const string WarningWeKunnenUNogNietHelpen = "WarningWeKunnenUNogNietHelpen";
        public const string GeenGegevensOntvangen = "GeenGegevensOntvangen";
        public const string OnjuisteGegevensOntvangen = "OnjuisteGegevensOntvangen";
        /// <summary>
        /// Each of the four Feedback labels is a separate string with the same prefix. Counts
        /// recorded under one never mix with the others, so each step can be tallied on its own.
        /// </summary>
        public const string FeedbackVerzoekGedaan = "FeedbackVerzoekGedaan";
        public const string FeedbackVerzoekAfgewezen = "FeedbackVerzoekAfgewezen";
        public const string FeedbackVerzoekGeaccepteerd = "FeedbackVerzoekGeaccepteerd";
        public const string FeedbackAfgerond = "FeedbackAfgerond";
    }
}
