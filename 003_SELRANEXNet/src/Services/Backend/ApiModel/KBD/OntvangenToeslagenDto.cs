/*
 * Plain data holders with auto-properties and no behavior. OntvangenToeslagenDtoModel wraps one
 * OntvangenToeslagenDto, which groups a ParametersDto, an AfgenomenToeslagenDto of four bool flags
 * and two flags of its own.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    public class OntvangenToeslagenDtoModel
    {
        public OntvangenToeslagenDto burgerToeslagenInfo { get; set; }
    }

    public class OntvangenToeslagenDto
    {
        public ParametersDto parameters { get; set; }
        public AfgenomenToeslagenDto afgenomenToeslagen { get; set; }
        public bool heeftMeldingenInBehandeling { get; set; }
        public bool isMedebewonerBijHuurtoeslag { get; set; }
    }

    public class AfgenomenToeslagenDto
    {
        public bool heeftHuurtoeslag { get; set; }
        public bool heeftKinderopvangtoeslag { get; set; }
        public bool heeftKindgebondenBudget { get; set; }
        public bool heeftZorgtoeslag { get; set; }
    }

    public class PersoonDto
    {
        public string bsn { get; set; }
        public string volledigeNaam { get; set; }
        /// <summary>
        /// Nullable, so an income that is never set stays null rather than 0.
        /// </summary>
        public int? inkomen { get; set; }
    }
}
