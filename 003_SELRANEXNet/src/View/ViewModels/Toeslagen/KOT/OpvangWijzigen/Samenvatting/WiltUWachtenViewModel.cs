/*
 * Two-choice view model: the yes command runs the caller's next action and the no command runs the
 * caller's finish action, each through a new Command built on every read.
 */
using System;
using System.Windows.Input;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting
{
    public class WiltUWachtenViewModel : AbstractViewModel
    {
        private Action _finish;
        private Action _next;

        public WiltUWachtenViewModel(Action next, Action finish) : base(null)
        {
            _finish = finish;
            _next = next;
        }

        public ICommand NeeCommand => new Command(obj => _finish());
        public ICommand JaCommand => new Command(obj => _next());
    }
}
