/*
 * A ViewCell whose constructor only builds its XAML-defined layout, with no further code-behind
 * logic.
 */
using SELRANEX.Net.View.Utility;
using SELRANEX.Net.View.ViewModels;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Controls.Cells
{
    public partial class NewsCell : ViewCell
    {
        public NewsCell()
        {
            InitializeComponent();
        }
    }
}
