using Xamarin.Forms;

namespace SELRANEX.Net.Resources.Styles
{
	public partial class DarkTheme : ResourceDictionary
    {
		/// <summary>
		/// Construction loads the colours from DarkTheme.xaml, with BaseStyles merged in, via the
		/// generated InitializeComponent.
		/// </summary>
		public DarkTheme()
		{
			InitializeComponent();
		}
	}
}
