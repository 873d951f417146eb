/*
 * Code-behind for a XAML-compiled content page; the constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Framework {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MultitaskingOverlayPage : ContentPage {
		public MultitaskingOverlayPage() {
            this.InitializeComponent();
		}
	}
}
