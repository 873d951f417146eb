using BraroNix.Formatter.ViewModels;
using AutoMapper;
using SELRANEX.Net.Extensions;
using SELRANEX.Net.Model.Constants;
using SELRANEX.Net.Model.DTOs;
using SELRANEX.Net.Model.Enums;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.ViewModel.Extensions;
using SELRANEX.Net.ViewModel.ViewModels.Toeslagen;
using SELRANEX.Net.ViewModel.ViewModels.Toeslagen.OpvangKortDurend;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.Edit
{
    public partial class EditStep2Page : MasterPage
    {
        #region Members

        /// <summary>
        /// Read once in the constructor, so later changes to the resource are not picked up.
        /// </summary>
        private readonly GridLength _maxTabletContentWidth;

        #endregion

        #region Constructors

        public EditStep2Page()
        {
            // Throws, and the page cannot be constructed, when the application resources lack this
            // key or hold something other than a GridLength under it.
            _maxTabletContentWidth = (GridLength)Application.Current.Resources["TabletContentWidth"];

            InitializeComponent();
        }

        #endregion
    }
}
