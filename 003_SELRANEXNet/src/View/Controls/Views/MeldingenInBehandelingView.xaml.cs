/*
 * Code-behind for a ContentView whose constructor loads its XAML-defined layout.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Controls.Views
{
    public partial class MeldingenInBehandelingView : ContentView
    {
        public MeldingenInBehandelingView()
        {
            InitializeComponent();
        }
    }
}
