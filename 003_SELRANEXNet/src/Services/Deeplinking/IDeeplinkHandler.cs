using System.Threading.Tasks;

namespace SELRANEX.Net.Services.Deeplinking
{
    /// <summary>
    /// Opens one kind of deeplink; DeeplinkService asks each handler in turn.
    /// </summary>
    public interface IDeeplinkHandler
    {
        bool CanHandle(string deeplink);

        Task Handle(string deeplink);
    }
}
