using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen
{
    /// <summary>
    /// Shared part of the steps that change a child's childcare: cancelling, the yes/no questions
    /// and the texts about the provider and its registration number.
    /// </summary>
    public abstract class EditBaseViewModel : AbstractViewModel
    {
        private readonly KotKlantbeeldKindModel _kind;
        private readonly Action _cancel;

        /// <summary>
        /// Option values of the yes/no selector items.
        /// </summary>
        protected static class YesNo
        {
            public const int Ja = (int)Options.Ja;
            public const int Nee = (int)Options.Nee;
        }

        protected enum Options
        {
            Ja = 1,
            Nee = 2
        }

        protected EditBaseViewModel(KotKlantbeeldKindModel kind, Action cancel) : base(null)
        {
            _kind = kind;
            _cancel = cancel;
        }

        public ICommand CancelCommand => new Command(() => _cancel());

        public List<SelectorItemViewModel> YesNoOptions { get; } = CreateYesNoOptions();

        public List<SelectorItemViewModel> BasisschoolSelectorOptions { get; } = CreateYesNoOptions();

        public bool BasisschoolVraagIsEnabled { get; set; }

        /// <summary>
        /// The school question can only be answered when it is shown and the child is of an age
        /// at the start date where both day care and out-of-school care are possible.
        /// </summary>
        protected bool BasisschoolVraagEnabled(DateTime ingangsdatum, bool showBasisschoolVraag)
        {
            if (!showBasisschoolVraag)
            {
                return false;
            }

            var leeftijd = CalculateAge(_kind.Geboortedatum, ingangsdatum);
            var parameters = GlobalAppSettings.Settings.ParametersVoorApp;
            return leeftijd >= parameters.MinimumLeeftijdKindBSO && leeftijd < parameters.MaximumLeeftijdKindDagopvang;
        }

        /// <summary>
        /// Age in whole years on the peildatum.
        /// </summary>
        protected static int CalculateAge(DateTime geboortedatum, DateTime peildatum)
        {
            var leeftijd = peildatum.Year - geboortedatum.Year;
            if (peildatum.Date < geboortedatum.Date.AddYears(leeftijd))
            {
                leeftijd--;
            }

            return leeftijd;
        }

        /// <summary>
        /// For host-parent care the answer to the school question decides the kind of care:
        /// out-of-school care when the child goes to primary school, day care when not.
        /// </summary>
        protected static string BepaalOpvangBeschrijving(string soortOpvang, string typeOpvang, bool? gaatNaarBasisschool = null)
        {
            if (gaatNaarBasisschool.HasValue && Enum.TryParse(soortOpvang, out InstellingSoort soort) && soort == InstellingSoort.Gastouderopvang)
            {
                typeOpvang = (gaatNaarBasisschool.Value ? KinderopvangType.BuitenschoolseOpvang : KinderopvangType.Dagopvang).ToString();
            }

            return OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(soortOpvang, typeOpvang);
        }

        /// <summary>
        /// LRK for a provider in the Netherlands, RBK for one abroad.
        /// </summary>
        protected static string BepaalRegistratienummerAfkortingTekst(bool isBuitenland)
        {
            return isBuitenland ? "RBK" : "LRK";
        }

        protected static string BepaalRegistratienummerLabelTekst(bool isBuitenland)
        {
            return isBuitenland ? Resources.Resources.LA034 : Resources.Resources.LA033;
        }

        /// <summary>
        /// Keeps only the digits of a typed amount, so "7,-" or " 7" is read as 7.
        /// </summary>
        protected static string FormatUurtarief(string value)
        {
            return new string((value ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        private static List<SelectorItemViewModel> CreateYesNoOptions()
        {
            return new List<SelectorItemViewModel>
            {
                new SelectorItemViewModel { Naam = Resources.Resources.KN001, Option = YesNo.Ja },
                new SelectorItemViewModel { Naam = Resources.Resources.KN002, Option = YesNo.Nee }
            };
        }
    }
}
