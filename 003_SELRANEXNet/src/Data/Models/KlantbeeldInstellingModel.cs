/*
 * Builds the view model of a childcare institution from a backend KinderopvangInstelling. Enum and
 * date strings are parsed with fixed fallbacks, so bad or missing input never throws here.
 */
using System;
using System.Collections.Generic;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;

namespace SELRANEX.Net.Data.Models
{
    public class KlantbeeldInstellingModel
    {
        /// <summary>
        /// Get-only and never filled by either constructor, so callers add periods to this list
        /// after construction.
        /// </summary>
        public List<KlantbeeldInstellingDeeljaarModel> Deeljaren { get; } = new List<KlantbeeldInstellingDeeljaarModel>();

        public KlantbeeldInstellingModel()
        {
        }
        /// <summary>
        /// Copies the address and identity fields as they are, then turns the string fields into
        /// typed values.
        /// </summary>
        public KlantbeeldInstellingModel(KinderopvangInstelling instelling)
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
            // Enum.TryParse is case-sensitive by default, and it also accepts numeric strings even
            // when they name no defined member. Any other unmatched text, such as "opvang", falls
            // back to Kinderopvang. Soort likewise falls back to Inschrijving.
            KinderopvangType = Enum.TryParse(instelling.KinderopvangType, out KlantbeeldKinderopvangType enumResultKinderopvangType) ? enumResultKinderopvangType : KlantbeeldKinderopvangType.Kinderopvang;
            InstellingSoort = Enum.TryParse(instelling.Soort, out KlantbeeldInstellingSoort enumResultInstellingSoort) ? enumResultInstellingSoort : KlantbeeldInstellingSoort.Inschrijving;
            // DateTime.TryParse uses the current culture and fails on null, so a missing date goes
            // to the fallbacks below.
            bool parseSuccesInschrijving = DateTime.TryParse(instelling.DatumInschrijving, out DateTime datumInschrijving);
            bool parseSuccesUitschrijving = DateTime.TryParse(instelling.DatumUitschrijving, out DateTime datumUitschrijving);
            DatumInschrijving = parseSuccesInschrijving ? datumInschrijving : new DateTime();
            // An unparsable enrolment date becomes DateTime.MinValue, and an unparsable end date
            // becomes DateTime.MaxValue. A missing end date therefore reads as open-ended in date
            // comparisons.
            DatumUitschrijving = parseSuccesUitschrijving ? datumUitschrijving : DateTime.MaxValue;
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
        public KlantbeeldKinderopvangType KinderopvangType { get; set; }
        public KlantbeeldInstellingSoort InstellingSoort { get; set; }
        public DateTime DatumInschrijving { get; set; }
        public DateTime DatumUitschrijving { get; set; }

    }
}
