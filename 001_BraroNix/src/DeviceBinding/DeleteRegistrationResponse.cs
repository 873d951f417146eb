/*
 * Wraps a single State value, left at its default until it is set.
 */
namespace BraroNix.DeviceBinding
{
    internal class DeleteRegistrationResponse
    {
        public State State { get; set; }
    }
}
