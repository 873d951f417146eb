/*
 * Runs a countdown on a thread-pool timer and moves each tick to the main thread, where it
 * advances Progress and the accessibility text. When the countdown ends it enables OK. The
 * constructor takes a snapshot of the yearly amounts and starts the timer at once, so the
 * countdown and the snapshot both begin before the page is shown. OK then works out a reference
 * date from the chosen year and refreshes the same data source the snapshot came from, behind a
 * busy indicator. After that it hands the snapshot to the finish callback.
 */
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting
{
    /// <summary>
    /// Progress screen shown while the data refreshes; OK is enabled only after the fixed countdown
    /// ends, then reloads the customer view and hands back the old yearly amounts. The income flows
    /// read the amounts of every allowance from the income data, the other flows the childcare
    /// amount from the childcare customer view.
    /// </summary>
    public class BijwerkenGegevensViewModel : AbstractViewModel
    {
        #region variables

        /// <summary>
        /// Remaining countdown in milliseconds. Each tick subtracts _interval, so 15000 and 1000
        /// give 15 progress steps before the tick that ends the countdown.
        /// </summary>
        int _period = 15000;
        /// <summary>
        /// Used both as the timer's first delay and as its repeat period, in milliseconds.
        /// </summary>
        int _interval = 1000;

        /// <summary>
        /// Kept in a field so the closing tick can dispose it.
        /// </summary>
        Timer _dispatcherTimer;
        /// <summary>
        /// Filled in the constructor. OK passes this same list, not amounts read at the moment of
        /// pressing.
        /// </summary>
        List<JaarbedragViewModel> _oudeJaarbedragen;
        private Action<List<JaarbedragViewModel>> _finish;
        /// <summary>
        /// Chooses the data source for both the snapshot and the refresh in OK, so old and new
        /// amounts come from the same service.
        /// </summary>
        private bool _inkomenFlow;

        private double _progress;
        
        #endregion

        public BijwerkenGegevensViewModel(Action<List<JaarbedragViewModel>> finish, EditFlow flow)
        {
            _finish = finish;
            // Same flows as the income branch of the confirmation screen.
            _inkomenFlow = flow == EditFlow.Default || flow == EditFlow.InkomenWijzigen;
            // Captured before any refresh so the confirmation screen can compare them with the
            // amounts loaded after OK.
            _oudeJaarbedragen = _inkomenFlow
                ? MapJaarbedragen(InkomenService.Instance.Inkomens.JaarbedragenToeslagen)
                : new List<JaarbedragViewModel> { MapJaarbedrag(Toeslag.Kinderopvangtoeslag, KotKlantbeeldService.Instance.KotKlantbeeld.Burger.Beschikking.JaarbedragToeslag) };
            // Starting text. Ticks replace it around the halfway point and again at the end.
            ProgressA11y = Resources.Resources.AC033;
            StartProgressBar();
        }

        #region properties


        public double Progress
        {
            get { return _progress; }
            set
            {
                if (_progress == value)
                    return;
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }
        
        bool _loadingComplete;
        public bool LoadingComplete
        {
            get { return _loadingComplete; }
            set
            {
                if (_loadingComplete == value)
                    return;
                _loadingComplete = value;
                // OkCommand's getter builds a new Command whose can-execute reads LoadingComplete,
                // so raising this change makes the binding fetch a command that is now enabled.
                OnPropertyChanged("OkCommand");
                OnPropertyChanged("LoadingComplete");
            }
        }

        private string _progressA11y;
        public string ProgressA11y
        {
            get { return _progressA11y; }
            set
            {
                if (string.Equals(_progressA11y, value, StringComparison.Ordinal))
                    return;
                _progressA11y = value;
                OnPropertyChanged("ProgressA11y");
            }
        }


        #endregion

        #region commands

        /// <summary>
        /// `new` hides the base member of the same name. LoadingComplete is never reset, so OK can
        /// be pressed again and repeats the refresh and the callback.
        /// </summary>
        public new ICommand OkCommand { get => new Command(async obj =>
            {
                // Reference date for the refresh: today when the chosen year is the current one.
                // The two checks below move it to the edge of a past or future year.
                DateTime peildatum = DateTimeService.Instance.Now;
                // Als gekozen jaar in het verleden ligt wordt peildatum op 31 december van dat jaar gezet
                if (GlobalAppSettings.Settings.ChosenYear < DateTimeService.Instance.Now.Year)
                {
                    peildatum = new DateTime(GlobalAppSettings.Settings.ChosenYear, 12, 31);
                }

                // Als gekozen jaar in het toekomst ligt wordt de peildatum 1 januari van het jaar
                if (GlobalAppSettings.Settings.ChosenYear > DateTimeService.Instance.Now.Year)
                {
                    peildatum = new DateTime(GlobalAppSettings.Settings.ChosenYear, 1, 1);
                }

                // Disposing the handle at the end of the using block closes the busy indicator
                // before _finish runs. If the refresh throws, _finish is not reached.
                using (await LongRunningOperation.Start())
                {
                    // The income refresh takes the DateTime itself, while the childcare refresh
                    // takes it converted with ToAppDateFormat.
                    if (_inkomenFlow)
                        await InkomenService.Instance.GetInkomens(peildatum);
                    else
                        await KotKlantbeeldService.Instance.GetOrRefreshKotKlantbeeld(peildatum.ToAppDateFormat());
                }

                _finish.Invoke(_oudeJaarbedragen);
            }, e => LoadingComplete); }

        #endregion

        #region functions

        /// <summary>
        /// One line per allowance that has an amount.
        /// </summary>
        private static List<JaarbedragViewModel> MapJaarbedragen(JaarbedragenToeslagen jaarbedragen)
        {
            var result = new List<JaarbedragViewModel>();
            // The order is fixed: Zorgtoeslag, Huurtoeslag, Kinderopvangtoeslag,
            // KindgebondenBudget. When no allowance has an amount, the list is empty.
            if (jaarbedragen.Zorgtoeslag.HasValue) result.Add(MapJaarbedrag(Toeslag.Zorgtoeslag, jaarbedragen.Zorgtoeslag.Value));
            if (jaarbedragen.Huurtoeslag.HasValue) result.Add(MapJaarbedrag(Toeslag.Huurtoeslag, jaarbedragen.Huurtoeslag.Value));
            if (jaarbedragen.Kinderopvangtoeslag.HasValue) result.Add(MapJaarbedrag(Toeslag.Kinderopvangtoeslag, jaarbedragen.Kinderopvangtoeslag.Value));
            if (jaarbedragen.KindgebondenBudget.HasValue) result.Add(MapJaarbedrag(Toeslag.KindgebondenBudget, jaarbedragen.KindgebondenBudget.Value));
            return result;
        }

        private static JaarbedragViewModel MapJaarbedrag(Toeslag toeslag, int jaarbedrag)
        {
            // Only the old amount is filled here. ToeslagString appends the chosen year to the
            // sentence-cased enum name.
            return new JaarbedragViewModel
            {
                Toeslag = toeslag,
                ToeslagString = $"{toeslag.ToString().CamelCaseToSentenceCase()} {GlobalAppSettings.Settings.ChosenYear}",
                OudJaarbedrag = jaarbedrag.ToEuroString()
            };
        }

        private void StartProgressBar()
        {
            TimerCallback timerDelegate = new TimerCallback(Tick);
            // Due time and period are both _interval, so the first tick comes one second after
            // creation, and the callback runs on a thread-pool thread.
            _dispatcherTimer = new Timer(timerDelegate, null, _interval, _interval);

        }

        private void Tick(object state)
        {
            // Moves the work to the UI thread, so _period and the bound properties change only
            // there, one tick at a time.
            Device.BeginInvokeOnMainThread(() =>
             {
                  // Ticks 1 to 15 take _period from 14000 down to 0 and each adds 6.7, reaching
                  // about 100.5. Tick 16 drops it to -1000 and takes the else branch, so OK is
                  // enabled after about 16 seconds.
                  _period -= _interval;
                  if (_period >= 0)
                  {
                      Progress += 6.7;

                      // Only tick 8 falls inside this window: 7 steps give 46.9, 8 give 53.6 and 9
                      // give 60.3, so the halfway text is set once.
                      if (Progress >= 50 && Progress <= 55)
                      {
                          ProgressA11y = Resources.Resources.AC034;
                      }
                  }
                  else
                  {
                      LoadingComplete = true;
                      ProgressA11y= Resources.Resources.AC035;
                      // Disposed inside the main-thread callback, on the first tick that takes
                      // _period below zero.
                      _dispatcherTimer.Dispose();
                  }
            });
        }

        #endregion
    }
}
