/*
 * Xamarin.Forms content page that only loads its XAML-declared layout, adding no behavior.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Framework
{
    public partial class EmptyDetailPage : ContentPage
    {
        public EmptyDetailPage()
        {
            InitializeComponent();
        }
    }
}
