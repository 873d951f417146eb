using Xamarin.Forms;

namespace SELRANEX.Net.Resources.Styles
{
	public partial class LightTheme : ResourceDictionary
    {
		/// <summary>
		/// Construction loads the colours from LightTheme.xaml, with BaseStyles merged in, via the
		/// generated InitializeComponent.
		/// </summary>
		public LightTheme()
		{
			InitializeComponent();
		}
	}
}
