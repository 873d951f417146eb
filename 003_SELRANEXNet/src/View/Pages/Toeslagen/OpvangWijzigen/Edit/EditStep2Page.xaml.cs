/*
 * Sets up the second edit page: the constructor reads a tablet width resource, loads the XAML,
 * then attaches code-built item templates to three bindable layouts.
 */
using SELRANEX.Net.View.Pages.Framework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit
{
    public partial class EditStep2Page : MasterPage
    {
        #region Members

        private readonly GridLength _maxTabletContentWidth;

        #endregion

        #region Constructors

        public EditStep2Page()
        {
            // The cast throws if the resource key is missing or holds another type.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            // Must run before the template calls below, because it creates the named layouts they
            // target.
            InitializeComponent();

            // The option lists get their rows from the templates built in code.
            BindableLayout.SetItemTemplate(EinddatumOptions, CreateEinddatumOptionTemplate());
            BindableLayout.SetItemTemplate(BasisschoolOptions, CreateBasisschoolItemTemplate());
            BindableLayout.SetItemTemplate(BasisschoolOptionsDisabled, CreateSelectorItemTemplate());
        }

        #endregion
    }
}
