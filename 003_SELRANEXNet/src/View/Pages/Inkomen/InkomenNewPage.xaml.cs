/*
 * Builds a XAML-compiled Xamarin.Forms page after reading the tablet content width from
 * application-wide resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Inkomen
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InkomenNewPage
	{
		private readonly GridLength _maxTabletContentWidth;

		public InkomenNewPage ()
		{
			// Throws if the resource key is missing or not a GridLength.
			_maxTabletContentWidth = (GridLength)Application.Current.Resources[ "TabletContentWidth" ];

			InitializeComponent ();
		}
	}
}
