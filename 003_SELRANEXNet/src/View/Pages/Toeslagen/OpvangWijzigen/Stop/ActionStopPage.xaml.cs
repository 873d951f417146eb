/*
 * A Xamarin.Forms page on MasterPage whose constructor reads a tablet width resource, then builds
 * its XAML-defined layout.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Stop
{
	public partial class ActionStopPage : MasterPage
	{
		readonly GridLength _maxTabletContentWidth;
		public ActionStopPage()
		{
			// The cast throws if the resource is absent or not a GridLength.
			_maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
			InitializeComponent();
		}

	}
}
