/*
 * Backs the page where the user picks the end date of the current opvang, which is the instelling
 * found by huidigIdKoi. The proposed end date is shown and can be taken over. The chosen date is
 * checked against the instelling's enrolment dates and against the deeljaar from ValidationService
 * each time the view asks NextCommand whether it can run. A date that passes goes back through the
 * nextAction callback, and cancelling goes through cancelAction.
 */
using System;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Berichten
{
    public class ActieBerichtStopDatumViewModel : Framework.AbstractViewModel
    {
	    private readonly Action<DateTime> _nextAction;
	    private Action _cancelAction;
	    private DateTime _voorstelEinddatum;

	    private KotKlantbeeldInstellingModel _opvang;
	    private KotKlantbeeldKindModel _lastKinderopvang;

	    public ActieBerichtStopDatumViewModel(KotKlantbeeldKindModel kind, string huidigIdKoi, DateTime voorstelEinddatum, Action<DateTime> nextAction, Action cancelAction) : base(null)
	    {
			_voorstelEinddatum = voorstelEinddatum;
			_nextAction = nextAction;
			_cancelAction = cancelAction;
			_lastKinderopvang = kind;

		    // huidigIdKoi has to match an entry in kind.Instellingen, because the result is
		    // dereferenced on the next line and used by every later check.
		    _opvang = kind.Instellingen.Find(x => x.Id == huidigIdKoi);

			OpvangNaam = _opvang.Naam;
			VoorstelText = string.Format(Resources.Resources.LA126, voorstelEinddatum.ToAppDateFormat());
		}

	    private string opvangNaam;
	    public string OpvangNaam
	    {
		    get => opvangNaam;
		    set
		    {
			    if (string.Equals(opvangNaam, value, StringComparison.Ordinal))
			    {
				    return;
			    }

			    opvangNaam = value;
			    OnPropertyChanged(nameof(OpvangNaam));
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

	    private string errorText;

	    public string ErrorText
	    {
		    get => errorText;
		    set
		    {
			    if (string.Equals(errorText, value, StringComparison.Ordinal))
			    {
				    return;
			    }

			    errorText = value;
			    OnPropertyChanged(nameof(ShowErrorText));
			    OnPropertyChanged(nameof(ErrorText));
		    }
	    }

	    public bool ShowErrorText => !string.IsNullOrEmpty(ErrorText);

	    private DateTime? eindDatum;
	    public DateTime? EindDatum
	    {
		    get => eindDatum;
		    set
		    {
			    if (Nullable.Equals(eindDatum, value))
			    {
				    return;
			    }

			    eindDatum = value;
			    // NextCommand is raised again on each change, so its CanExecute, and with it
			    // ErrorText, is worked out again for the new date.
			    OnPropertyChanged(nameof(NextCommand));
			    OnPropertyChanged(nameof(EindDatum));
		    }
	    }

	    /// <summary>
	    /// The default bounds cover the whole chosen year, and the setters let other bounds be
	    /// bound in.
	    /// </summary>
	    private DateTime? minEindDatum = new DateTime(GlobalAppSettings.Settings.ChosenYear, 1, 1);
	    public DateTime? MinEindDatum
	    {
		    get => minEindDatum;
		    set
		    {
			    if (Nullable.Equals(minEindDatum, value))
			    {
				    return;
			    }

			    minEindDatum = value;
			    OnPropertyChanged(nameof(MinEindDatum));
		    }
	    }

	    private DateTime? maxEindDatum = new DateTime(GlobalAppSettings.Settings.ChosenYear, 12, 31);
	    public DateTime? MaxEindDatum
	    {
		    get => maxEindDatum;
		    set
		    {
			    if (Nullable.Equals(maxEindDatum, value))
			    {
				    return;
			    }

			    maxEindDatum = value;
			    OnPropertyChanged(nameof(MaxEindDatum));
		    }
	    }

	    public ICommand VoorstelOvernemenCommand => new Command(() =>
		    {
			    EindDatum = _voorstelEinddatum;
			    OnPropertyChanged(nameof(EindDatum));
		    });

		public ICommand NextCommand =>
		    new Command(obj => NextStep(),
			    obj =>
			    {
				    var valid = false;
				    // The CanExecute also does the validation: it clears ErrorText first and then
				    // fills it in, so the message follows the most recently evaluated date.
				    ErrorText = string.Empty;

				    if (EindDatum != null)
				    {
					    var deeljaar = ValidationService.GetDeeljaar(_opvang, EindDatum.Value, false);
					    if (deeljaar == null)
						    ErrorText = string.Format(Resources.Resources.FO014, _lastKinderopvang.VolledigeNaam,
							    EindDatum.Value.ToAppDateFormat());

					    // Later checks overwrite earlier messages, so a date before
					    // DatumInschrijving that also has no deeljaar shows only FO041.
					    if (EindDatum > _opvang.DatumUitschrijving)
						    ErrorText = string.Format(Resources.Resources.FO040, EindDatum.Value.ToAppDateFormat());

					    if (EindDatum < _opvang.DatumInschrijving)
						    ErrorText = string.Format(Resources.Resources.FO041, EindDatum.Value.ToAppDateFormat());

					    // All three conditions must hold; a null EindDatum leaves valid false and
					    // shows no message.
					    valid = deeljaar != null && EindDatum >= _opvang.DatumInschrijving &&
					            EindDatum <= _opvang.DatumUitschrijving;
				    }

				    return valid;
			    });

		public ICommand CancelCommand => new Command(obj => _cancelAction.Invoke());

		private void NextStep()
	    {
		    // Reads EindDatum.Value, so this relies on EindDatum having a value when the command
		    // runs.
		    _nextAction.Invoke(EindDatum.Value);
	    }
    }
}
