/*
 * Page built on MasterPage that reads the shared tablet content width from application resources
 * before loading its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELRANEX.Net.View.Pages.Framework;

namespace SELRANEX.Net.View.Pages.DoelgroepStatus
{
	public partial class DoelgroepWorkSelectPage : MasterPage
	{
		readonly GridLength _maxTabletContentWidth;

		public DoelgroepWorkSelectPage()
		{
			// Throws if the resource is missing or not a GridLength.
			_maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

			InitializeComponent();
		}
	}
}
