/*
 * One named parameter from the parameters endpoint, with its value kept as text.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Services.Backend.ApiModel.PVA
{
    public class Parameter
    {
        public string naam { get; set; }
        public string waarde { get; set; }
        public List<Subtypering> subtypering { get; set; }
    }
}
