/*
 * Chooses a row template for a summary shown through a bindable layout. WijzigingsRegel rows with
 * an info block title get the warning template if they have a label and the info template if not.
 * Label-less WijzigingsRegel rows get the value-only template. The row that is the container's
 * first source item gets the first-item template, and all other rows get the default.
 */
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Templating
{
    public class SamenvattingTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultItemTemplate { get; set; }
        public DataTemplate FirstItemTemplate { get; set; }
        public DataTemplate ValueOnlyTemplate { get; set; }

        public DataTemplate InfoItemTemplate { get; set; }
        public DataTemplate InfoWithLabelItemTemplate { get; set; }
        public DataTemplate WarningWithLabelItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Advances to the first element of the container's items source so the item can be
            // compared with it by reference further down.
            var enumerator = BindableLayout.GetItemsSource(container).GetEnumerator();
            enumerator.MoveNext();

            if (item is WijzigingsRegel warningWithLabel && !string.IsNullOrEmpty(warningWithLabel.InfoBlokTitle))
            {
                if (!string.IsNullOrEmpty(warningWithLabel.Label)) return WarningWithLabelItemTemplate;
                return InfoItemTemplate;
            }
            // This follows the info-block check, so a row with a title but no label gets
            // InfoItemTemplate rather than ValueOnlyTemplate.
            if (item is WijzigingsRegel valueOnly1 && string.IsNullOrEmpty(valueOnly1.Label)) return ValueOnlyTemplate;
            if (enumerator.Current == item) return FirstItemTemplate;
            return DefaultItemTemplate;
        }
    }
}
