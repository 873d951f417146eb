namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    using System.Threading.Tasks;

    using Refit;

    /// <summary>
    /// KBD Api Interface for the klantbeeld; GetInstellingAsync goes to the KOO base url.
    /// </summary>
    public interface IKlantBeeld
    {
        /// <summary>
        /// Get the childcare klantbeeld for the year of the peildatum. 204 means no childcare allowance that year.
        /// </summary>
        [Get("/kot")]
        Task<ApiResponse<KotKlantbeeldDto>> GetKotKlantbeeldAsync(string peildatum);

        /// <summary>
        /// Get the allowances received on the peildatum. 204 means the citizen is deceased.
        /// </summary>
        [Get("/ontvangentoeslagen")]
        Task<ApiResponse<OntvangenToeslagenDtoModel>> GetOntvangenToeslagenAsync(string peildatum);

        [Get("/huurtoeslag")]
        Task<ApiResponse<HuurtoeslagKlantbeeldDto>> GetHuurtoeslagKlantbeeldAsync(string peildatum);

        [Get("/zorgtoeslag")]
        Task<ApiResponse<ZorgtoeslagKlantbeeldDto>> GetZorgtoeslagKlantbeeldAsync(string peildatum);

        [Get("/kindgebondenbudget")]
        Task<ApiResponse<KgbKlantbeeldDto>> GetKgbKlantbeeldAsync(string peildatum);

        [Get("/inkomens")]
        Task<ApiResponse<InkomensModelDto>> GetInkomensAsync(string peildatum);

        /// <summary>
        /// Get a childcare institution by its LRK number (or its number abroad). An unknown number throws.
        /// </summary>
        [Get("/instellingen/{idKoi}")]
        Task<KinderopvangInstelling> GetInstellingAsync(string idKoi, [AliasAs("buitenland")] bool isBuitenland);
    }
}
