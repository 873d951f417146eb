using System;
using System.Collections.Generic;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.Adviseringen
{
    /// <summary>
    /// End of the advice flow: what the user can do and the data it is about. With adviseCancel
    /// the user is sent to the provider; otherwise to us, with a button to call.
    /// </summary>
    public class ConclusieViewModel : AbstractViewModel
    {
        private readonly Action _cancelAction;

        public ConclusieViewModel(List<WijzigingsRegel> koiDataWithoutDifferenceForUser, Action cancelAction, bool adviseCancel, string chosenInstellingName) : base(null)
        {
            WijzigingsRegels = koiDataWithoutDifferenceForUser;
            _cancelAction = cancelAction;
            ShowCallUsButton = !adviseCancel;
            WhoToCallText = adviseCancel ? string.Format(Resources.Resources.LA293, chosenInstellingName) : "Neem contact met ons op.";
        }

        public string Title => Resources.Resources.KN042;

        public List<WijzigingsRegel> WijzigingsRegels { get; }

        public bool ShowCallUsButton { get; }

        public string WhoToCallText { get; }

        public ICommand CallUsCommand => new Command(async () =>
            await Launcher.OpenAsync(new Uri("tel:" + GlobalAppSettings.Settings.MpoSupportPhoneNumber.Replace(" ", ""))));

        public ICommand EndCommand => new Command(() => _cancelAction.Invoke());
    }
}
