namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    /// <summary>
    /// Wrapper for a response whose only field is burger.
    /// </summary>
    public class KotKlantbeeldDto
    {
        public Burger burger { get; set; }
    }   
}
