/*
 * Platform hook with one method, OpenPlayStore, that takes and returns nothing.
 */
namespace SELRANEX.Net.DependencyServices
{
    public interface IOpenPlayStore
    {
        void OpenPlayStore();
    }
}
