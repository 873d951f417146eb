using SELRANEX.Services.Kbd;

namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    /// <summary>
    /// Wrapper for a response whose only field is burger; Burger comes from the Kbd services
    /// namespace.
    /// </summary>
    public class KotKlantbeeldDto
    {
        public Burger burger { get; set; }
    }   
}
