namespace SELRANEX.Net.Services.Backend.ApiModel.PVA
{
    using System.Threading.Tasks;

    using Refit;

    /// <summary>
    /// PVA Api Interface; the base url already names the parameters resource.
    /// </summary>
    public interface IParametersVoorApp
    {
        [Get("")]
        Task<ParametersVoorApp> GetParametersAsync();
    }
}
