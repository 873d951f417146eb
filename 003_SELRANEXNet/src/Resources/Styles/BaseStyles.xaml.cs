/*
 * Code-behind for a XAML resource dictionary whose constructor loads the markup's entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.Resources.Styles
{
	public partial class BaseStyles : ResourceDictionary
    {
		public BaseStyles()
		{
			// Parses the paired XAML; skipping it leaves the dictionary empty.
			InitializeComponent();
		}
	}
}
