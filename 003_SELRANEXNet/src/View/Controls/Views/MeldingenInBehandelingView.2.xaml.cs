using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SELRANEX.Net.View.Controls.Views
{
    public partial class MeldingenInBehandelingView
    {}
}
