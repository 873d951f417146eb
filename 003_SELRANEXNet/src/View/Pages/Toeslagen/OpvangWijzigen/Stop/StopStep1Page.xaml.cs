/*
 * Page derived from MasterPage that reads the application-wide tablet content width resource, then
 * builds its XAML-defined layout.
 */
using Xamarin.Forms;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Stop
{
	public partial class StopStep1Page : global::SELRANEX.Net.View.Pages.Framework.MasterPage {
		readonly global::Xamarin.Forms.GridLength _maxTabletContentWidth;

		public StopStep1Page ()
		{

			// The cast throws if the resource is missing or isn't a GridLength.
			_maxTabletContentWidth = (GridLength)Xamarin.Forms.Application.Current.Resources["TabletContentWidth"];

			InitializeComponent ();
		}
	}
}
