/*
 * Backs the page where the user picks the start date of the new opvang, limited to the chosen
 * year. Each change of IngangsDatum starts an asynchronous entitlement check through
 * ValidationService. The result of that check sets the error text and decides whether NextCommand
 * may run. The proposed date can be taken over with one command. The chosen date goes back through
 * the nextAction callback, and cancelling goes through cancelAction.
 */
using System;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Backend.ApiModel.Datalab;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace SELRANEX.Net.View.ViewModels.Berichten
{
	public class ActieBerichtSelectStartDateViewModel : AbstractViewModel
    {
	    private readonly KotKlantbeeldKindModel _lastKinderopvang;
	    private DateTime? _ingangsdatum;
	    private DateTime _voorstelIngangsdatum;
	    private Action<DateTime> _nextAction;
	    private Action _cancelAction;

	    public ActieBerichtSelectStartDateViewModel(KotKlantbeeldKindModel lastKinderopvang, DateTime voorstelIngangsdatum, Action<DateTime> nextAction, Action cancelAction) : base(null)
	    {
	        _lastKinderopvang = lastKinderopvang;
            _nextAction = nextAction;
            _cancelAction = cancelAction;
            _voorstelIngangsdatum = voorstelIngangsdatum;
            VoorstelText = string.Format(Resources.Resources.LA211, _voorstelIngangsdatum.ToAppDateFormat());
        }

		public DateTime? IngangsDatum
	    {
		    get => _ingangsdatum;
		    set
		    {
			    if (_ingangsdatum == value)
			    {
				    return;
			    }

			    _ingangsdatum = value;
			    // Commands are created anew on each get, so raising NextCommand makes the view
			    // fetch a fresh Command and ask its CanExecute again for the new date.
			    OnPropertyChanged(nameof(NextCommand));
			    OnPropertyChanged(nameof(IngangsDatum));

			    // Runs the entitlement check on every real change, including a change to null; in
			    // that case the check only clears the previous result.
			    CheckRechtCommand.Execute(value);
		    }
	    }

	    /// <summary>
	    /// With ChosenYear Y the range runs from 1 January to 31 December of Y, and ValidateDate
	    /// includes both ends.
	    /// </summary>
	    public DateTime? MinDate => new DateTime(GlobalAppSettings.Settings.ChosenYear, 1, 1);

	    public DateTime? MaxDate => new DateTime(GlobalAppSettings.Settings.ChosenYear, 12, 31);
	    public bool ShowErrorMessage => !string.IsNullOrEmpty(ErrorMessage);

	    private string errorMessage;

	    public string ErrorMessage
	    {
		    get => errorMessage;
		    set
		    {
			    if (string.Equals(errorMessage, value, StringComparison.Ordinal))
			    {
				    return;
			    }

			    errorMessage = value;
			    OnPropertyChanged(nameof(ShowErrorMessage));
			    OnPropertyChanged(nameof(ErrorMessage));
		    }
	    }

	    private bool isBusy;

	    public bool IsBusy
	    {
		    get => isBusy;
		    private set
		    {
			    if (isBusy == value)
			    {
				    return;
			    }

			    isBusy = value;
			    OnPropertyChanged(nameof(IsBusy));
		    }
	    }

	    private bool heeftRechtOpKot;

	    public bool HeeftRechtOpKot
	    {
		    get => heeftRechtOpKot;
		    set
		    {
			    if (heeftRechtOpKot == value)
			    {
				    return;
			    }

			    heeftRechtOpKot = value;
			    OnPropertyChanged(nameof(NextCommand));
			    OnPropertyChanged(nameof(HeeftRechtOpKot));
		    }
	    }

	    private string voorstelText;

	    public string VoorstelText
	    {
		    get => voorstelText;
		    set
		    {
			    if (string.Equals(voorstelText, value, StringComparison.Ordinal))
			    {
				    return;
			    }

			    voorstelText = value;
			    OnPropertyChanged(nameof(VoorstelText));
		    }
	    }

	    public string Title => Resources.Resources.LA139;

	    public ICommand CheckRechtCommand =>
		    new Command(async obj =>
		    {
			    // Entitlement and error are reset before the await, so NextCommand stays disabled
			    // while the check runs. A null or out-of-range date ends with no entitlement and
			    // no message.
			    IsBusy = true;
			    HeeftRechtOpKot = false;
			    ErrorMessage = string.Empty;

			    if (ValidateDate())
			    {
				    var result = await ValidationService.ValideerRechtVoorKindOpDatum(IngangsDatum.Value, _lastKinderopvang);
				    ErrorMessage = result;
					// An empty or null answer from the service means the child has entitlement on
					// that date; any other text is shown as the error.
					HeeftRechtOpKot = string.IsNullOrEmpty(ErrorMessage);
				}

			    IsBusy = false;
		    });

	    public ICommand VoorstelIngangsdatumOvernemenCommand =>
			new Command(() =>
			{
				IngangsDatum = _voorstelIngangsdatum;
				OnPropertyChanged(nameof(NextCommand));
			});

	    public ICommand CancelCommand => new Command(obj => _cancelAction.Invoke());
	    /// <summary>
	    /// Enabled only when the date lies inside the chosen year and the last entitlement check
	    /// passed.
	    /// </summary>
	    public ICommand NextCommand => new Command(obj => _nextAction.Invoke(IngangsDatum.Value), 
		    obj => ValidateDate() && HeeftRechtOpKot);

		private bool ValidateDate()
		{
			return IngangsDatum != null && IngangsDatum >= MinDate && IngangsDatum <= MaxDate;
		}
	}
}
