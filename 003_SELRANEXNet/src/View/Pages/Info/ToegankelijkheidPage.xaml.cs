/*
 * Xamarin.Forms page, built from compiled XAML on a MasterPage base, that holds the app-wide
 * tablet content width.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Info
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToegankelijkheidPage : MasterPage
	{
		private readonly GridLength _maxTabletContentWidth;

		public ToegankelijkheidPage()
		{
			// The unboxing cast throws during construction if the application resource is not a
			// GridLength.
			_maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
			InitializeComponent();
		}
	}
}
