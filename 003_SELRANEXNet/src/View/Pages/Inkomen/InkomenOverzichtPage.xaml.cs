/*
 * Builds a XAML-compiled page on the shared master page, reading the tablet content width from
 * application resources before the layout loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SELRANEX.Net.i18n;

namespace SELRANEX.Net.View.Pages.Inkomen
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InkomenOverzichtPage : Framework.MasterPage
	{
		#region Fields

		private readonly GridLength _maxTabletContentWidth;

		#endregion

		#region Constructors

		public InkomenOverzichtPage()
		{
			// The direct cast throws if the resource key is missing or is not a GridLength.
			_maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];
			this.InitializeComponent();
		}

		#endregion
	}
}
