/*
 * Builds an OntvangenToeslagen model from the burgerToeslagenInfo part of a received DTO, copying
 * two flags and turning the afgenomenToeslagen booleans into a list of Toeslag values.
 */
using System.Collections.Generic;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;

namespace SELRANEX.Net.Mappers
{
    public static class OntvangenToeslagenMapper
    {
        public static OntvangenToeslagen MapOntvangenToeslagenModel(OntvangenToeslagenDtoModel ontvangenToeslagenDto)
        {
            // A null burgerToeslagenInfo throws as soon as its members are read below.
            var ontvangenToeslagenREST = ontvangenToeslagenDto.burgerToeslagenInfo;

            // HeeftToeslagDitJaar is set to true whatever the DTO contains.
            var ontvangenToeslagenModel = new OntvangenToeslagen()
            {
                HeeftToeslagDitJaar = true,
                MeldingenInBehandeling = ontvangenToeslagenREST.heeftMeldingenInBehandeling,
                IsMedebewonerBijHuurtoeslag = ontvangenToeslagenREST.isMedebewonerBijHuurtoeslag,
                LopendeToeslagen = MapLopendeToeslagen(ontvangenToeslagenREST.afgenomenToeslagen, 
                    ontvangenToeslagenREST.isMedebewonerBijHuurtoeslag)
            };
            
            return ontvangenToeslagenModel;
        }

        /// <summary>
        /// The list keeps a fixed order (Zorgtoeslag, KindgebondenBudget, Huurtoeslag,
        /// Kinderopvangtoeslag), holds each value at most once and is empty when no flag is set.
        /// </summary>
        private static List<Toeslag> MapLopendeToeslagen(AfgenomenToeslagenDto afgenomenToeslagen, bool isMedebewonerBijHuur)
        {
            var listLopendeToeslag = new List<Toeslag>();

            if (afgenomenToeslagen.heeftZorgtoeslag)
            {
                listLopendeToeslag.Add(Toeslag.Zorgtoeslag);
            }
        
            if (afgenomenToeslagen.heeftKindgebondenBudget)
            {
                listLopendeToeslag.Add(Toeslag.KindgebondenBudget);
            }
        
            // Being a co-resident counts as having Huurtoeslag: heeftHuurtoeslag false with
            // isMedebewonerBijHuur true still adds it.
            if (afgenomenToeslagen.heeftHuurtoeslag || isMedebewonerBijHuur)
            {
                listLopendeToeslag.Add(Toeslag.Huurtoeslag);
            }
        
            if (afgenomenToeslagen.heeftKinderopvangtoeslag)
            {
                listLopendeToeslag.Add(Toeslag.Kinderopvangtoeslag);
            }

            return listLopendeToeslag;
        }
    }
}
