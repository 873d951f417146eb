// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Forms application.
// LoadApplication makes the app current, hands it an app link the activity was started with and shows its
// MainPage (again whenever MainPage changes; while the activity is paused, once it resumes). The lifecycle is
// passed on as Forms' platform does: Start after the first OnStart, Sleep when the activity stops after a pause,
// Resume when it starts again after a restart; the front page gets Disappearing on pause and Appearing when it
// resumes again (unless the app turns the Android platform-specifics off); a new intent with an app link goes to
// the app; the back key goes to the Forms pages first.
using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        enum State
        {
            Uninitialized,
            OnCreate,
            OnRestart,
            OnStart,
            OnResume,
            OnPause,
            OnStop,
            OnDestroy,
        }

        Application _application;
        Platform _platform;
        bool _activityCreated;
        bool _needMainPageAssign;
        State _previousState = State.Uninitialized;
        State _currentState = State.Uninitialized;

        protected FormsAppCompatActivity()
        {
        }

        protected void LoadApplication(Application application)
        {
            if (!_activityCreated)
            {
                throw new InvalidOperationException("Activity OnCreate was not called prior to loading the application. Did you forget a base.OnCreate call?");
            }
            if (_application != null)
            {
                _application.PropertyChanged -= AppOnPropertyChanged;
            }
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            CheckForAppLink(Intent);
            application.PropertyChanged += AppOnPropertyChanged;
            SetMainPage();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _activityCreated = true;
            ChangeState(State.OnCreate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            ChangeState(State.OnStart);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            ChangeState(State.OnRestart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            var again = _previousState != State.OnCreate;
            ChangeState(State.OnResume);
            if (_needMainPageAssign)
            {
                _needMainPageAssign = false;
                SetMainPage();
            }
            if (again && _application != null && _application.On<PlatformConfiguration.Android>().GetSendAppearingEventOnResume())
            {
                _platform?.SendAppearing();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            ChangeState(State.OnPause);
            if (_application != null && _application.On<PlatformConfiguration.Android>().GetSendDisappearingEventOnPause())
            {
                _platform?.SendDisappearing();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            ChangeState(State.OnStop);
        }

        protected override void OnDestroy()
        {
            if (_application != null)
            {
                _application.PropertyChanged -= AppOnPropertyChanged;
            }
            _platform?.Dispose();
            base.OnDestroy();
            ChangeState(State.OnDestroy);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        public override void OnBackPressed()
        {
            if (_platform != null && _platform.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }

        void AppOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != nameof(Application.MainPage))
            {
                return;
            }
            if (_currentState >= State.OnPause)
            {
                _needMainPageAssign = true;
                return;
            }
            SetMainPage();
        }

        void SetMainPage()
        {
            if (!Forms.IsInitialized)
            {
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before this");
            }
            _platform ??= new Platform(this);
            _platform.SetPage(_application.MainPage);
        }

        void CheckForAppLink(Intent intent)
        {
            if (intent?.Action == Intent.ActionView && !string.IsNullOrWhiteSpace(intent.DataString))
            {
                _application?.SendOnAppLinkRequestReceived(new Uri(intent.DataString));
            }
        }

        void ChangeState(State state)
        {
            _previousState = _currentState;
            _currentState = state;
            if (_application == null)
            {
                return;
            }
            if (_previousState == State.OnCreate && _currentState == State.OnStart)
            {
                _application.SendStart();
            }
            else if (_previousState == State.OnRestart && _currentState == State.OnStart)
            {
                _application.SendResume();
            }
            else if (_previousState == State.OnPause && _currentState == State.OnStop)
            {
                _application.SendSleep();
            }
        }
    }
}
