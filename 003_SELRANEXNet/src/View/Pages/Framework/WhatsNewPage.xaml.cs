/*
 * Popup page built from XAML, whose bindings read from the view model passed to its constructor.
 */
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using SELRANEX.Net.View.ViewModels.Framework;
using Rg.Plugins.Popup.Services;

namespace SELRANEX.Net.View.Pages.Framework
{
	public partial class WhatsNewPage : PopupPage
	{        
		public WhatsNewPage (GenericPopupViewModel vm)
        {
			InitializeComponent ();
			// Elements created in XAML inherit this context, so their bindings resolve against the
			// supplied view model.
			BindingContext = vm;
		}
	}
}
