/*
 * Holds the kinderopvang klantbeeld as a tree. KotKlantbeeldModel holds a burger, which carries a
 * beschikking and a partner. The beschikking holds monthly amounts and children, and each child
 * lists its instellingen. Each instelling in turn lists its deeljaren with hours and hourly rates.
 * One KotKlantbeeldInstellingModel constructor maps a backend KinderopvangInstelling, turning its
 * text fields into enums and dates with fallbacks.
 */
using System;
using System.Collections.Generic;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class KotKlantbeeldModel
    {
        public KotKlantbeeldBurgerModel Burger { get; set; }

        public bool GeenKotDitJaar { get; set; }
    }

    public class KotKlantbeeldPersoonModel : PersoonModel
    {
        public DoelgroepType DoelgroepType { get; set; }
        /// <summary>
        /// Not initialised, so it is null until assigned.
        /// </summary>
        public List<DagtaakType> DagtaakTypes { get; set; }
    }

    public class KotKlantbeeldKindModel : KotKlantbeeldPersoonModel
    {
        public DateTime Geboortedatum { get; set; }

        /// <summary>
        /// Starts empty, so a child without instellingen has an empty list.
        /// </summary>
        public List<KotKlantbeeldInstellingModel> Instellingen { get; set; } = new List<KotKlantbeeldInstellingModel>();
    }

    public class KotKlantbeeldBurgerModel : KotKlantbeeldPersoonModel
    {
        public KotKlantbeeldBeschikkingModel Beschikking { get; set; }

        public KotKlantbeeldPersoonModel ToeslagPartner { get; set; }

        public bool MeldingenInBehandeling { get; set; }
    }

    public class KotKlantbeeldInstellingModel
    {
        /// <summary>
        /// Leaves every field at its default, so both dates are DateTime.MinValue here. The mapping
        /// constructor below instead sets an unknown uitschrijving to MaxValue.
        /// </summary>
        public KotKlantbeeldInstellingModel()
        {
        }

        /// <summary>
        /// Copies the backend record field by field; its Straat becomes Adres here.
        /// </summary>
        public KotKlantbeeldInstellingModel(KinderopvangInstelling instelling)
        {
            Id = instelling.IdKoi;
            Naam = instelling.Naam;
            Adres = instelling.Straat;
            Plaats = instelling.Plaats;
            AdresBuitenland1 = instelling.AdresBuitenland1;
            AdresBuitenland2 = instelling.AdresBuitenland2;
            AdresBuitenland3 = instelling.AdresBuitenland3;
            Land = instelling.Land;
            IsBuitenlandseInstelling = instelling.Buitenland;
            // Enum.TryParse without ignoreCase needs an exact name match or a numeric string.
            // Anything else, including null, falls back to Onbekend, and InstellingSoort on the
            // next line does the same.
            KinderopvangType = Enum.TryParse<KinderopvangType>(instelling.KinderopvangType, out var kot) ? kot : KinderopvangType.Onbekend;
            InstellingSoort = Enum.TryParse<InstellingSoort>(instelling.Soort, out var soort) ? soort : Data.Enums.InstellingSoort.Onbekend;
            // Dates are parsed with the current culture. A missing or unparsable value makes
            // TryParse return false instead of throwing.
            var inschrijfDatum = DateTime.TryParse(instelling.DatumInschrijving, out var inschrijving);
            var uitschrijfDatum = DateTime.TryParse(instelling.DatumUitschrijving, out var uitschrijving);
            // With the fallbacks, the range is open-ended when data is missing. If no inschrijving
            // parses, the range runs from MinValue. If no uitschrijving parses, it runs to
            // MaxValue, so the instelling counts as never ended.
            DatumInschrijving = inschrijfDatum ? inschrijving : DateTime.MinValue;
            DatumUitschrijving = uitschrijfDatum ? uitschrijving : DateTime.MaxValue;
        }

        public bool IsBuitenlandseInstelling { get; set; }

        public string Id { get; set; }

        public string Naam { get; set; }

        public string Adres { get; set; }

        public string Plaats { get; set; }
        public string Land { get; set; }
        public string AdresBuitenland1 { get; set; }
        public string AdresBuitenland2 { get; set; }
        public string AdresBuitenland3 { get; set; }

        public KinderopvangType KinderopvangType { get; set; }

        public InstellingSoort InstellingSoort { get; set; }

        public DateTime DatumInschrijving { get; set; }

        public DateTime DatumUitschrijving { get; set; }

        /// <summary>
        /// Get-only and created empty, so callers fill it by adding items and cannot replace the
        /// list.
        /// </summary>
        public List<KotKlantbeeldInstellingDeeljaarModel> Deeljaren { get; } =
            new List<KotKlantbeeldInstellingDeeljaarModel>();
    }

    public class KotKlantbeeldInstellingDeeljaarModel
    {
        public string Id { get; set; }

        public DateTime IngangsDatum { get; set; }

        public DateTime EindDatum { get; set; }

        public int AantalUren { get; set; }

        public int AantalUrenAfgetopt { get; set; }

        /// <summary>
        /// Uurtarief and UurtariefAfgetopt are doubles, unlike the int hour counts above them.
        /// </summary>
        public double Uurtarief { get; set; }

        public double UurtariefAfgetopt { get; set; }

        public string Aftoppingstekst { get; set; }

        public KinderopvangType OpvangType { get; set; }
    }

    public class KotKlantbeeldBeschikkingModel
    {
        public int JaarbedragToeslag { get; set; }

        public List<KlantbeeldMaandbedragModel> Maandbedragen { get; set; } = new List<KlantbeeldMaandbedragModel>();
        
        /// <summary>
        /// Kinderen and Maandbedragen start empty.
        /// </summary>
        public List<KotKlantbeeldKindModel> Kinderen { get; set; } = new List<KotKlantbeeldKindModel>();

        /// <summary>
        /// ToeslagPartners has no initialiser, so it stays null until set.
        /// </summary>
        public List<KotKlantbeeldPersoonModel> ToeslagPartners { get; set; }
    }
}
