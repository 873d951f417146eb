using System;
using SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen;

namespace SELRANEX.Net.View.ViewModels.Framework
{
    /// <summary>
    /// A selector item whose option is a value of the enum T.
    /// </summary>
    public class SelectorEnumViewModel<T> : SelectorItemViewModelBase<T> where T : Enum
    {
    }
}
