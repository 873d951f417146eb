/*
 * Shows the personal message selected in BerichtenService as styled HTML and, for messages that
 * carry an action, decides whether the action button is usable and where it leads. When the
 * message is loaded it is marked read if it is new and the device is online. For action messages
 * the message's Parameters are copied into _parameters, and ValidateMessageParameters checks the
 * expiry and then runs the check for that action type against income or childcare customer data.
 * Those checks fill _kind, _opvang, _datumIngang, _datumEinde, _naam and _inkomen, and the
 * navigation methods read these fields later, so validation has to finish before
 * ActionButtonTapped runs. On tablets the whole load is repeated whenever the service raises
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.DependencyServices;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Backend.ApiModel.ARB;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages;
using SELRANEX.Net.View.Pages.Berichten;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.DoelgroepStatus;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Inkomen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Edit;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Stop;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Berichten
    {
    public class DetailViewModel : AbstractViewModel
        {
        /// <summary>
        /// Filled only when the action is the location change: it starts as _datumIngang and is
        /// replaced by the proposed stop date if that parameter parses.
        /// </summary>
        DateTime _opvanglocatieWijzigenStopdatum;

        /// <summary>
        /// These four fields are filled by MessageParametersValid and read by the navigation
        /// methods, so they hold values from the most recent validation.
        /// </summary>
        DateTime _datumIngang;
        DateTime? _datumEinde;
        KotKlantbeeldKindModel _kind;
        KotKlantbeeldInstellingModel _opvang;

        /// <summary>
        /// Keys into the message's Parameters dictionary. The value under _actieKey picks the
        /// action, and the other keys carry that action's data.
        /// </summary>
        const string _actieKey = "actie"; 
        const string _opvangWijzigenKey = "wijzigenOpvanglasten";
        const string _opvanglocatieWijzigenKey = "wijzigenOpvanglocatie";
        const string _inkomenWijzigenKey = "wijzigenInkomen";
        const string _opvangStoppenKey = "opvangGestopt";
        const string _doelgroepWijzigenKey = "wijzigenDoelgroep";
        const string _datumIngangKey = "datumIngang";
        const string _datumEindeKey = "datumEinde";
        const string _voostelStopDatum = "stopdatumHuidigeOpvang";
        const string _voorstelStopdatumDoelgroep = "voorstelStopdatumDoelgroep";
        const string _bsnKey = "bsn";
        const string _idKoiKey = "idKoi";
        const string _voorstelIdKoiKey = "voorstelIdKoi";
        const string _voorstelUrenOpvangKey = "voorstelUrenOpvang";
        const string _houdbaarheidsdatumKey = "houdbaarheidsdatum";
        const string _isBuitenlandKey = "buitenland";
        const string _jaarKey = "jaar";

        /// <summary>
        /// Set from the "inkomen" parameter only when it is present, so without it the field keeps
        /// its earlier value (0 at first).
        /// </summary>
        int _inkomen;

        /// <summary>
        /// Name of the person whose income is changed, found by BSN during income validation; an
        /// empty string means no match.
        /// </summary>
        string _naam = string.Empty;
        /// <summary>
        /// A copy of Bericht.Parameters made each time the message is loaded. Every validation and
        /// navigation step reads from this copy.
        /// </summary>
        Dictionary<string, string> _parameters;

        /// <summary>
        /// The only action values that can enable the button; ValidateMessageParameters disables
        /// the button for any other value.
        /// </summary>
        string[] actieBerichtKeys = new string[]
            {
            _opvanglocatieWijzigenKey,
            _opvangStoppenKey,
            _opvangWijzigenKey,
            _inkomenWijzigenKey,
            _doelgroepWijzigenKey,
            };
        int _index;
        bool _isActionEnabled;
        bool _loadingData;
        string _baseUrl;
        DateTime? _berichtHoudbaarheidsDatum;
        ICommand _markAsReadCommand;
        ICommand _markAsUnreadCommand;

        /// <summary>
        /// Passes null to the base constructor and listens to the message service. Every service
        /// property change raises notifications for all properties derived from the selected
        /// message. On tablets it also reloads and revalidates the message.
        /// </summary>
        public DetailViewModel(IWebViewBaseUrl webViewBaseUrl) : base(null)
            {
            BerichtenService.Instance.PropertyChanged += async (sender, e) =>
            {
                OnPropertyChanged(nameof(Bericht));
                OnPropertyChanged(nameof(FormattedHtml));
                OnPropertyChanged(nameof(HasAction));
                OnPropertyChanged(nameof(HasActionPhone));
                OnPropertyChanged(nameof(HasActionTablet));
                OnPropertyChanged(nameof(HasMessage));
                OnPropertyChanged(nameof(IsActionEnabled));
                OnPropertyChanged(nameof(BerichtHoudbaarheidsDatum));
                OnPropertyChanged(nameof(CreationDateA11y));
                OnPropertyChanged(nameof(HoudbaarheidsdatumA11y));

                if (Device.Idiom == TargetIdiom.Tablet)
                    {
                    LoadingData = true;
                    await LoadMessage();
                    if (HasAction)
                        {
                        _parameters = new Dictionary<string, string>(Bericht.Parameters);
                        await ValidateMessageParameters();
                        }

                    // Keeps the loading indicator up for another 250 ms after validation before
                    // clearing it.
                    await Task.Delay(250);
                    LoadingData = false;
                    }
                };

            // Stays true until OnAppearing or the tablet handler finishes loading.
            LoadingData = true;

            BaseUrl = webViewBaseUrl.Get();

            MarkAsReadCommand = new Command(async () =>
            {
                await MarkAsRead();
            });

            MarkAsUnreadCommand = new Command(async () =>
            {
                await MarkAsUnread();
            });

            // Only copies the parameters here; validation waits until OnAppearing or the tablet
            // handler.
            if (HasAction)
                {
                _parameters = new Dictionary<string, string>(Bericht.Parameters);
                }
            }

        /// <summary>
        /// Read from the service on every access, so it follows the current selection and is null
        /// when nothing is selected.
        /// </summary>
        public PersonalMessage Bericht => BerichtenService.Instance.SelectedMessage;

        public int Index
            {
            get => _index;
            private set
                {
                if (_index == value) return;
                _index = value;
                OnPropertyChanged();
                }
            }

        /// <summary>
        /// True only when the message has a Parameters dictionary that contains the "actie" key;
        /// everything else is treated as a plain message.
        /// </summary>
        public bool HasAction => Bericht != null && Bericht.Parameters != null && Bericht.Parameters.ContainsKey(_actieKey);

        public bool HasActionPhone => Device.Idiom != TargetIdiom.Tablet && HasAction;

        public bool HasActionTablet => Device.Idiom == TargetIdiom.Tablet && HasAction;

        /// <summary>
        /// Changing this raises ActionCommand as well, so bound views fetch a new command whose
        /// CanExecute matches the new value.
        /// </summary>
        public bool IsActionEnabled
            {
            get => _isActionEnabled;
            set
                {
                if (_isActionEnabled == value) return;
                _isActionEnabled = value;
                OnPropertyChanged(nameof(ShowInvalidMessage));
                OnPropertyChanged(nameof(ActionCommand));
                OnPropertyChanged(nameof(IsActionEnabled));
                }
            }

        /// <summary>
        /// Shown when an action message failed validation or has expired.
        /// </summary>
        public bool ShowInvalidMessage => HasAction && !IsActionEnabled;

        public bool HasMessage => Bericht != null;

        public bool LoadingData
            {
            get => _loadingData;
            set
                {
                if (_loadingData == value) return;
                _loadingData = value;
                OnPropertyChanged(nameof(LoadingData));
                }
            }

        public string BaseUrl
            {
            get => _baseUrl;
            set
                {
                if (string.Equals(_baseUrl, value, StringComparison.Ordinal)) return;
                _baseUrl = value;
                OnPropertyChanged(nameof(BaseUrl));
                }
            }

        public DateTime? BerichtHoudbaarheidsDatum
            {
            get => _berichtHoudbaarheidsDatum;
            set
                {
                if (Equals(_berichtHoudbaarheidsDatum, value)) return;
                _berichtHoudbaarheidsDatum = value;
                OnPropertyChanged(nameof(HoudbaarheidsdatumA11y));
                OnPropertyChanged(nameof(BerichtHoudbaarheidsDatum));
                }
            }

        /// <summary>
        /// If no expiry date is set, the date part of the text is empty.
        /// </summary>
        public string HoudbaarheidsdatumA11y => $"Wijziging doorgeven voor {BerichtHoudbaarheidsDatum?.ToShortDateString()}";
        public string CreationDateA11y => $"Datum ontvangen is {Bericht?.CreationTimestamp}";

        /// <summary>
        /// Wraps the message content in a full HTML page. The colours come from the app resources,
        /// converted with GetHexString, and the font size is the Medium named size for Label, so
        /// those three resource keys must hold Color values or the cast throws. The doubled braces
        /// produce literal CSS braces inside the interpolated string. Returns null when there is no
        /// message or it has no content.
        /// </summary>
        public string FormattedHtml
            {
            get
                {
                if (Bericht == null || Bericht.Content == null) return null;

                var hexBackgroundColor = GetHexString((Color) Application.Current.Resources["BlockBackgroundColor"]);
                var hexForegroundColor = GetHexString((Color) Application.Current.Resources["PrimaryTextColor"]);
                var hexUrlForegroundColor = GetHexString((Color) Application.Current.Resources["UrlTextColor"]);

                return $"<html><head><meta name='viewport' content='width=device-width, initial-scale=1.0'/><title></title><style type='text/css'>@font-face {{font-family: 'RijksoverheidSansTextTT'; src: url('RijksoverheidSansTextTT-Regular_2_0.ttf');}} body {{margin:0; line-height: 1.3; background-color: {hexBackgroundColor}; color: {hexForegroundColor}; font-size: {Device.GetNamedSize(NamedSize.Medium, typeof (Label))}px; font-family: 'RijksoverheidSansTextTT', 'RijksoverheidSansTextTT-Regular_2_0.ttf';}} a {{ color: {hexUrlForegroundColor};}}</style></head><body>{Bericht.Content}</body></html>";
                }
            }

        /// <summary>
        /// A new command is built on each read. It can execute only while IsActionEnabled is true,
        /// and it runs ActionButtonTapped with analytics tracking.
        /// </summary>
        public ICommand ActionCommand => AnalyticsCommandFromTask(nameof(ActionCommand), ActionButtonTapped, o => IsActionEnabled, "Button");

        public ICommand MarkAsReadCommand
            {
            get => _markAsReadCommand;
            private set
                {
                if (Equals(_markAsReadCommand, value)) return;
                _markAsReadCommand = value;
                OnPropertyChanged(nameof(MarkAsReadCommand));
                }
            }

        public ICommand MarkAsUnreadCommand
            {
            get => _markAsUnreadCommand;
            private set
                {
                if (Equals(_markAsUnreadCommand, value)) return;
                _markAsUnreadCommand = value;
                OnPropertyChanged(nameof(MarkAsUnreadCommand));
                }
            }

        /// <summary>
        /// Runs as async void, so the page does not wait for it. It marks the message read, copies
        /// and validates the parameters when it is an action message, and then clears LoadingData.
        /// </summary>
        public override async void OnAppearing()
            {
            await LoadMessage();

            if (HasAction)
                {
                _parameters = new Dictionary<string, string>(Bericht.Parameters);
                await ValidateMessageParameters();
                }

            LoadingData = false;
            }

        /// <summary>
        /// Relies on _kind, _opvang, _datumIngang and _datumEinde from MessageParametersValid. The
        /// proposed hours are passed as an empty string when the message does not include them, and
        /// the queue holds only the message's current childcare location.
        /// </summary>
        async Task NavigateToOpvangWijzigen()
            {
            var urenOpvang = string.Empty;
            if (_parameters.ContainsKey(_voorstelUrenOpvangKey)) 
                {
                urenOpvang = _parameters[_voorstelUrenOpvangKey];
                }

            var opvanglocaties = new Queue<KeyValuePair<string, string>>();
            opvanglocaties.Enqueue(new KeyValuePair<string, string>(_opvang.Id, _opvang.Naam));

            var controller = new OpvangWijzigenController();
            await GetCurrentPage().Navigation.PushAsync(controller.Start(_kind, _datumIngang, _datumEinde, opvanglocaties, 1, urenOpvang));
            }

        /// <summary>
        /// Does nothing when no message is selected; the same holds for MarkAsUnread.
        /// </summary>
        async Task MarkAsRead()
            {
            if (Bericht != null)
                {
                await BerichtenService.Instance.MarkAsRead(Bericht.Id);
                }
            }

        async Task MarkAsUnread()
            {
            if (Bericht != null)
                {
                await BerichtenService.Instance.MarkAsUnread(Bericht.Id);
                }
            }


        /// <summary>
        /// The "jaar" parameter is turned into a reference date, and incomes are loaded for it; if
        /// loading fails the result is false. The BSN is then matched first against the logged-in
        /// citizen, then against people involved on that date, then against people not involved on
        /// that date. The action is valid only if one of these gives a name. A missing or
        /// non-numeric key throws, and the caller catches that and disables the action.
        /// </summary>
        async Task<bool> ValidateInkomenWijzigenParameters()
            {
            var year = Convert.ToInt32(_parameters[_jaarKey]);
            
            var inkomensResult = await InkomenService.Instance.GetInkomensForActiebericht(DateTimeHelper.YearToPeildatum(year));
            if (!inkomensResult)
                {
                return false;
                }

            if (_parameters.ContainsKey("inkomen"))
                {
                _inkomen = Convert.ToInt32(_parameters["inkomen"]);   
                } 
                
            _naam = string.Empty;
            if (InkomenService.Instance.Inkomens.IngelogdeBurger.BSN.Equals(_parameters[_bsnKey]))
                {
                _naam = InkomenService.Instance.Inkomens.IngelogdeBurger.VolledigeNaam;
                }
            else 
                {
                var persoon = InkomenService.Instance.Inkomens.BetrokkenenOpPeildatum.Find(x => x.BSN.Equals(_parameters[_bsnKey]));
                if (persoon == null) 
                    {
                    persoon = InkomenService.Instance.Inkomens.BetrokkenenNietOpPeildatum.Find(x => x.BSN.Equals(_parameters[_bsnKey]));
                    }

                if (persoon != null) 
                    {
                    _naam = persoon.VolledigeNaam;
                    }
                }

            return !string.IsNullOrEmpty(_naam);
            }

        /// <summary>
        /// Passes the name and income stored by the earlier validation, together with the BSN and
        /// year read again from the parameters.
        /// </summary>
        async Task NavigateToInkomenWijzigen(string naam, int inkomen)
            {
            var controller = new InkomenWijzigenController();
            await controller.StartFromActieBericht(new Selector()
                {
                    Inkomen = inkomen,
                    BSN = _parameters[_bsnKey],
                    Naam = naam,
                    Jaar = Convert.ToInt32(_parameters[_jaarKey])
                });
            }

        /// <summary>
        /// Builds the location-change request from validated fields plus the proposed location id
        /// and the abroad flag. bool.Parse accepts only the text "true" or "false", in any letter
        /// case.
        /// </summary>
        async Task NavigateToOpvanglocatieWijzigen()
            {
            var actieBerichtOpvanglocatieWijzigenParameters = new ActieBerichtOpvanglocatieWijzigenParameters()
                {
                Ingangsdatum = _datumIngang,
                Einddatum = _datumEinde,
                VoorstelStopDatumHuidigeOpvang = _opvanglocatieWijzigenStopdatum,
                HuidigIdKoi = _opvang.Id,
                VoorstelIdKoi = _parameters[_voorstelIdKoiKey],
                IsBuitenland = bool.Parse(_parameters[_isBuitenlandKey]),
                };

            var controller = new ActieBerichtController();
            await GetCurrentPage().Navigation.PushAsync(controller.StartOpvangLocatieWijzigen(_kind, actieBerichtOpvanglocatieWijzigenParameters));
            }

        async Task NavigateToOpvangStoppen()
            {
            var masterPage = GetCurrentPage();

            var controller = new OpvangStoppenController();
            await masterPage.Navigation.PushAsync(controller.StartFromActieBericht(_kind, _datumIngang, _opvang));
            }

        /// <summary>
        /// Uses the citizen when the BSN matches and the tax-credit partner otherwise.
        /// ValidateDoelgroepWijzigenParameters has already confirmed that one of the two matches.
        /// </summary>
        async Task NavigateToDoelgroepWijzigen()
            {
            var persoon = KotKlantbeeldService.Instance.KotKlantbeeld.Burger
                .BSN.Equals(_parameters[_bsnKey]) ? KotKlantbeeldService.Instance.KotKlantbeeld.Burger : KotKlantbeeldService.Instance.KotKlantbeeld.Burger.ToeslagPartner;

            DateTime? voorstelStopdatum = default;
            if (_parameters.ContainsKey(_voorstelStopdatumDoelgroep))
                {
                // A proposed stop date that cannot be parsed becomes null instead of failing the
                // navigation.
                voorstelStopdatum = DateTime.TryParse(_parameters[_voorstelStopdatumDoelgroep], out var result) ? result : (DateTime?) null;
                }
            
            var doelgroeperSelector = new DoelgroeperSelector
                {
                BSN = persoon.BSN,
                Naam = persoon.VolledigeNaam,
                DoelgroepType = persoon.DoelgroepType,
                DagtaakTypes = persoon.DagtaakTypes,
                VoorstelStopdatumDoelgroep = voorstelStopdatum,
                };
                
            var masterPage = GetCurrentPage();
            var doelgroepStoppenController = new DoelgroepStoppenController();

        await masterPage.Navigation.PushAsync(doelgroepStoppenController.Start(doelgroeperSelector, EditFlow.ActieberichtDoelgroepStoppen));
            }

        /// <summary>
        /// Marks the message read only when it is new and the device is online; otherwise nothing
        /// happens.
        /// </summary>
        async Task LoadMessage()
            {
            if (ConnectivityHelper.IsConnectedToInternet() && Bericht != null && Bericht.IsNew)
                {
                await BerichtenService.Instance.MarkAsRead(Bericht.Id);
                }
            }

        /// <summary>
        /// Dispatches on the action value. A value that matches no case does nothing, although
        /// validation has already disabled the button for such values.
        /// </summary>
        async Task ActionButtonTapped()
            {
            switch (_parameters[_actieKey])
                {
                    case _opvangWijzigenKey:
                        await NavigateToOpvangWijzigen();
                        break;
                    case _inkomenWijzigenKey:
                        await NavigateToInkomenWijzigen(_naam, _inkomen);
                        break;
                    case _opvanglocatieWijzigenKey:
                        await NavigateToOpvanglocatieWijzigen();
                        break;
                    case _opvangStoppenKey:
                        await NavigateToOpvangStoppen();
                        break;
                    case _doelgroepWijzigenKey:
                        await NavigateToDoelgroepWijzigen();
                        break;
                }
            }

        /// <summary>
        /// Any exception, such as a missing key in the indexer or a bad number format, is sent to
        /// analytics and disables the action instead of crashing the page.
        /// </summary>
        async Task ValidateMessageParameters()
            {
            try
                {
                if (!actieBerichtKeys.Contains(_parameters[_actieKey]))
                    {
                    IsActionEnabled = false;
                    return;
                    }

                // The expiry is the parsed "houdbaarheidsdatum" plus one day. If the parameter is
                // present but cannot be parsed, it is the creation time plus 28 days, and if it is
                // absent, the creation time plus 29 days. Example: a parsed expiry of day D gives
                // a cutoff of D+1, so the button works through day D.
                BerichtHoudbaarheidsDatum = new DateTime?(_parameters.ContainsKey(_houdbaarheidsdatumKey)
                    ? (DateTime.TryParse(_parameters[_houdbaarheidsdatumKey], out var houdbaarheidsDatum) ? houdbaarheidsDatum.AddDays(1.0) : Bericht.CreationTimestamp.AddDays
                        (28.0))
                    : Bericht.CreationTimestamp.AddDays(29.0));

                // Once today reaches the cutoff date the action is disabled. Every action type
                // also requires a "jaar" parameter here.
                if (BerichtHoudbaarheidsDatum.Value.Date <= DateTimeService.Instance.Now.Date || !_parameters.ContainsKey(_jaarKey))
                    {
                    IsActionEnabled = false;
                    return;
                    }

                switch (_parameters[_actieKey])
                    {
                    case _opvangWijzigenKey:
                        IsActionEnabled = await MessageParametersValid();
                        break;
                    case _inkomenWijzigenKey:
                        IsActionEnabled = await ValidateInkomenWijzigenParameters();
                        break;
                    case _opvanglocatieWijzigenKey:
                        IsActionEnabled = await ValidateOpvangLocatieWijzigenParameters();
                        break;
                    case _opvangStoppenKey:
                        IsActionEnabled = await MessageParametersValid();
                        break;
                    case _doelgroepWijzigenKey:
                        IsActionEnabled = await ValidateDoelgroepWijzigenParameters();
                        break;
                    default:
                        return;
                    }
                }
            catch (Exception e)
                {
                Analytics.TrackHandledException(e, new Dictionary<string, string> { { "Method", "ValidateMessageParameters" }, { "InnerException", $"{e.InnerException}" }, { "InnerException Stacktrace", $"{e.InnerException?.StackTrace}" }, { "StackTrace", $"{e.StackTrace}" } });
                IsActionEnabled = false;
                }
            }

        /// <summary>
        /// Looks through a tabbed main page to its selected tab. A MasterPage is returned as it is,
        /// a NavigationPage gives its top page, and any other page is returned unchanged.
        /// </summary>
        Page GetCurrentPage()
            {
            Page currentPage = Application.Current.MainPage;
            if (currentPage is TabbedPage tabbedPage)
                {
                currentPage = tabbedPage.CurrentPage;
                }

            if (currentPage is MasterPage masterPage)
                {
                return masterPage;
                }

            return (currentPage as NavigationPage)?.CurrentPage ?? currentPage;
            }

        /// <summary>
        /// Shared check for the childcare actions. The start date must parse, and an end date, if
        /// given, must parse too. The customer data for the start year must load, the child with
        /// the BSN must have a right on the start date (an empty validation message means no
        /// objection), and a childcare location with the given id must exist.
        /// </summary>
        async Task<bool> MessageParametersValid()
            {
            if (!DateTime.TryParse(_parameters[_datumIngangKey], out var result))
                {
                return false;
                }

            _datumIngang = result;

            // Reset first so that an end date from an earlier message is not kept.
            _datumEinde = default;
            if (_parameters.ContainsKey(_datumEindeKey))
                {
                if (!DateTime.TryParse(_parameters[_datumEindeKey], out var einde))
                    {
                    return false;
                    }

                _datumEinde = einde;
                }

            var validKlantbeeld = await KotKlantbeeldService.Instance.GetOrRefreshKlantbeeldForYear(_datumIngang.Year);
            if (!validKlantbeeld)
                {
                return false;
                }

            var hasKind = false;
            _kind = KotKlantbeeldService.Instance.KotKlantbeeld.Burger.Beschikking.Kinderen.SingleOrDefault(x => x.BSN.Equals(_parameters[_bsnKey]));
            if (_kind != null)
                {
                hasKind = string.IsNullOrEmpty(await ValidationService.ValideerRechtVoorKindOpDatum(_datumIngang, _kind));
                }

            if (!hasKind) return false;

            // For a childcare change, finding the location is enough. A stop also needs part-year
            // childcare on the start date, and a location change needs it on the proposed stop
            // date.
            _opvang = _kind.Instellingen.SingleOrDefault(x => x.Id.Equals(_parameters[_idKoiKey]));
            var hasOpvangOpDatum = _opvang != null;

            if (_parameters[_actieKey] == _opvangStoppenKey)
                {
                hasOpvangOpDatum = ValidationService.OpvangHasDeeljaarForDate(_opvang, _datumIngang);
                }

            if (_parameters[_actieKey] == _opvanglocatieWijzigenKey)
                {
                _opvanglocatieWijzigenStopdatum = _datumIngang;

                if (_parameters.ContainsKey(_voostelStopDatum))
                    {
                    _opvanglocatieWijzigenStopdatum = DateTime.TryParse(_parameters[_voostelStopDatum], out var stopdatum) ? stopdatum : _datumIngang;
                    }

                hasOpvangOpDatum = ValidationService.OpvangHasDeeljaarForDate(_opvang, _opvanglocatieWijzigenStopdatum);
                }

            return hasOpvangOpDatum;
            }

        /// <summary>
        /// A location change also needs the proposed location id and the abroad flag before the
        /// shared check runs.
        /// </summary>
        async Task<bool> ValidateOpvangLocatieWijzigenParameters()
            {
            if (!_parameters.ContainsKey(_voorstelIdKoiKey) || !_parameters.ContainsKey(_isBuitenlandKey))
                {
                return false;
                }

            return await MessageParametersValid();
            }

        /// <summary>
        /// Loads the customer data for "jaar" and accepts the BSN only if it belongs to the citizen
        /// or to an existing partner whose target group is not still being determined.
        /// </summary>
        async Task<bool> ValidateDoelgroepWijzigenParameters()
            {
            if (!_parameters.ContainsKey(_jaarKey) || !_parameters.ContainsKey(_bsnKey))
                {
                return false;
                }

            var year = int.Parse(_parameters[_jaarKey]);

            var validKlantbeeld = await KotKlantbeeldService.Instance.GetOrRefreshKlantbeeldForYear(year);
            if (!validKlantbeeld)
                {
                return false;
                }

            var bsn = _parameters[_bsnKey];
            var burger = KotKlantbeeldService.Instance.KotKlantbeeld.Burger;
            var hasToeslagpartner = burger.ToeslagPartner != null;
            var persoon = burger.BSN.Equals(bsn) ? burger : hasToeslagpartner && burger.ToeslagPartner.BSN.Equals(bsn) ? burger.ToeslagPartner : null;
            var isValidDoelgroep = persoon != null && persoon.DoelgroepType != DoelgroepType.InDetermination;
            return persoon != null && isValidDoelgroep;
            }

        /// <summary>
        /// Scales each 0–1 channel to 0–255, cuts off the fraction, and prints two hex digits per
        /// channel. Example: R=1.0, G=0.5, B=0 gives 255, 127, 0, which is "#FF7F00"; alpha is left
        /// out.
        /// </summary>
        string GetHexString(Color color)
            {
            var r = (int) (color.R * 255);
            var g = (int) (color.G * 255);
            var b = (int) (color.B * 255);

            return $"#{r:X2}{g:X2}{b:X2}";
            }
        }
    }
