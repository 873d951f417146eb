/*
 * Builds display text for a childcare institution from its kind and care type, and a multi-line
 * address. The string overload parses both values into enums, falling back to Unknown, and
 * delegates to the enum overload, which joins resource strings with the enum names.
 */
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Resources;
using System;

namespace SELRANEX.Net.Helpers
{
    public static class OpvangBeschrijvingHelper
    {
        public static string BepaalOpvangBeschrijving(string soortOpvang, string typeOpvang)
        {
            var soortParsed = Enum.TryParse(soortOpvang, out InstellingSoort soort);
            var typeParsed = Enum.TryParse(typeOpvang, out KinderopvangType type);

            return BepaalOpvangBeschrijving(soortParsed ? soort : InstellingSoort.Unknown, typeParsed ? type : KinderopvangType.Unknown);
        }

        public static string BepaalOpvangBeschrijving(InstellingSoort soort, KinderopvangType type)
        {
            // With both values unknown there is nothing to describe, so an empty string is
            // returned.
            if (soort == InstellingSoort.Unknown && type == KinderopvangType.Unknown)
            {
                return string.Empty;
            }

            if (soort == InstellingSoort.Unknown)
            {
                // Only the type is known, so its enum name is shown in sentence case, e.g. a name
                // like SomeType becomes "Some type".
                return type.ToString().CamelCaseToSentenceCase();
            }

            if (type == KinderopvangType.Unknown)
            {
                // For Gastouderopvang the resource LA102 replaces the enum name; other kinds use
                // their enum name in lower case.
                return soort == InstellingSoort.Gastouderopvang ? $"{Resources.Resources.LA055} {Resources.Resources.LA039} {Resources.Resources.LA102}" : $"{Resources.Resources.LA055} {Resources.Resources.LA039} {soort.ToString().ToLower()}";
            }

            return soort == InstellingSoort.Gastouderopvang ? $"{type.ToString().CamelCaseToSentenceCase()} {Resources.Resources.LA039} {Resources.Resources.LA102}" : $"{type.ToString().CamelCaseToSentenceCase()} {Resources.Resources.LA039} {soort.ToString().ToLower()}";
        }

        public static string BepaalAdresBeschrijving(KotKlantbeeldInstellingModel instelling)
        {
            // An empty Land means a domestic address: street and place on two lines.
            if (string.IsNullOrEmpty(instelling.Land))
            {
                return instelling.Adres + "\n" + instelling.Plaats;
            }

            var adresBuitenland = instelling.AdresBuitenland1;

            if (!string.IsNullOrEmpty(instelling.AdresBuitenland2))
            {
                adresBuitenland += "\n" + instelling.AdresBuitenland2;
            }

            if (!string.IsNullOrEmpty(instelling.AdresBuitenland3))
            {
                adresBuitenland += "\n" + instelling.AdresBuitenland3;
            }

            return adresBuitenland + "\n" + instelling.Land;
        }
    }
}
