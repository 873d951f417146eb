/*
 * Keeps a list of datasets fetched through one lazily created shared instance. The client in
 * _dataService is built from GlobalAppSettings.Settings.DatalabBaseUrl when the instance is
 * constructed. Setting IsExperimental writes a new base URL into those global settings and
 * rebuilds the client, so later loads use it. GetOrRefreshDataSets replaces DataSets only when
 * online and the call succeeds.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services.Backend;
using SELRANEX.Net.Services.Backend.ApiModel.Datalab;

namespace SELRANEX.Net.Services.Data
{
    public class DatalabService : DataServiceBase
    {
        public const string DATALAB_BASE_URL = "https://datastore.example/SELRANEX";
        public const string DATALAB_BASE_URL_EXPERIMENTAL = "https://datastore-test.example/SELRANEX";
        private static DatalabService _instance;

        private bool _isExperimental;

        /// <summary>
        /// Built from the URL present at construction; within this instance only the IsExperimental
        /// setter replaces it.
        /// </summary>
        private IDatalab _dataService = AuthenticatedRestService.Instance.For<IDatalab>(GlobalAppSettings.Settings.DatalabBaseUrl);

        private DatalabService() { }

        public static DatalabService Instance => _instance ?? (_instance = new DatalabService());

        public List<DataSet> DataSets { get; set; }

        public bool IsExperimental
        {
            get => _isExperimental;
            set
            {
                _isExperimental = value;
                // The URL lives in the shared settings and outlives this instance, so after Reset
                // a new instance starts with IsExperimental false yet builds its client from the
                // URL stored here.
                GlobalAppSettings.Settings.DatalabBaseUrl = global::BraroNix.Configuration.Configuration.OnServer(_isExperimental ? DATALAB_BASE_URL_EXPERIMENTAL : DATALAB_BASE_URL);
                _dataService = AuthenticatedRestService.Instance.For<IDatalab>(GlobalAppSettings.Settings.DatalabBaseUrl);
            }
        }

        public async Task GetOrRefreshDataSets()
        {
            if (ConnectivityHelper.IsConnectedToInternet())
            {
                try
                {
                    var dataSets = await _dataService.GetDatasetsAsync();

                    // Offline or on failure DataSets keeps its previous value, null before the
                    // first success, and the error is tracked without an alert.
                    DataSets = new List<DataSet>(dataSets);
                }
                catch (System.Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        public override void Reset()
        {
            _instance = null;
        }
    }
}
