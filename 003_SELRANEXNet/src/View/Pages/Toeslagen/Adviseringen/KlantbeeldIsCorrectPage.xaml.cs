/*
 * Page built on the shared master page that reads the tablet content width from app resources,
 * then loads its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.Adviseringen
{
	public partial class KlantbeeldIsCorrectPage : Pages.Framework.MasterPage
	{
		private readonly GridLength _maxTabletContentWidth;

		public KlantbeeldIsCorrectPage()
		{
			// Throws if the TabletContentWidth resource is missing or is not a GridLength.
			_maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
			InitializeComponent();
		}
	}
}
