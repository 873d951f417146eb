/*
 * API model holding one Burger in a lowercase property, null until set.
 */
namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
    public class KotKlantbeeld
    {
        public Burger burger { get; set; }
        public KotKlantbeeld()
        {
        }
    }
}
