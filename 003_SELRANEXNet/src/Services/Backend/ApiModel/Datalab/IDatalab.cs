namespace SELRANEX.Net.Services.Backend.ApiModel.Datalab
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Refit;

    /// <summary>
    /// Api Interface for Datalab
    /// </summary>
    public interface IDatalab
    {
        /// <summary>
        /// Get the list of DataSets from the Datalab backend.
        /// </summary>
        [Get("/datasets")]
        Task<List<DataSet>> GetDatasetsAsync();
    }
}
