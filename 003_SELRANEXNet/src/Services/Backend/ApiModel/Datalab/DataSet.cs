/*
 * A named data set and the list of its scenario names.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.Datalab
{
    using System.Collections.Generic;

    public class DataSet
    {
        public string Name { get; set; }
        public List<string> Scenarios { get; set; }
    }
}
