/*
 * Backs a yes/no question: JaCommand runs the next action and NeeCommand runs the finish action,
 * both as given at construction.
 */
using System;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.OpvangWijzigen.Samenvatting
{
    public class WiltUWachtenViewModel : AbstractViewModel
    {
        private Action _finish;
        private Action _next;


        public WiltUWachtenViewModel(Action next, Action finish)
        {
            _finish = finish;
            _next = next;

        }


        /// <summary>
        /// Each read builds a new Command with no can-execute check, so both buttons stay enabled.
        /// </summary>
        public ICommand NeeCommand => new Command(obj => {_finish();});
        public ICommand JaCommand => new Command(obj => { _next(); });


    }
}
