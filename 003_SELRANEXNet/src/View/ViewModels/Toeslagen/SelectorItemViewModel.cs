/*
 * Binds the generic selector item base to int values.
 */
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen;

namespace SELRANEX.Net.View.ViewModels.Toeslagen
{
    public class SelectorItemViewModel : SelectorItemViewModelBase<int>
    {
    }
}
