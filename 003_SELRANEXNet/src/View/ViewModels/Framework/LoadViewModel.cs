namespace SELRANEX.Net.View.ViewModels.Framework
{
    /// <summary>
    /// View model of the load page shown while the app gets its data after logging in.
    /// </summary>
    public class LoadViewModel : AbstractViewModel
    {
        public LoadViewModel(string kruimelpad) : base(kruimelpad)
        {
        }
    }
}
