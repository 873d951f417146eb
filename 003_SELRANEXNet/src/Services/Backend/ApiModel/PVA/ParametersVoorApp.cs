/*
 * Response body of the parameters endpoint: an app name and its list of parameters.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Services.Backend.ApiModel.PVA
{
    public class ParametersVoorApp
    {
        public string app { get; set; }
        public List<Parameter> parameters { get; set; }
    }
}
