/*
 * Shows the photo permission screen and drives the request flow, keeping its text and button
 * labels in step with the current permission status. The constructor takes a starting status and
 * sets the texts from it. OnAppearing re-checks the status through MediaService.
 * GetPermissionsCommand either opens the app settings, when the status is Denied, or requests
 * permission and runs the supplied action once it is granted. All three share the _permission
 * field, so the last status stored decides what the next button tap does.
 */
using System;
using System.Windows.Input;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.ViewModels.Framework;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace SELRANEX.Net.View.ViewModels.FotoUpload
{
	/// <seealso cref="SELRANEX.Net.View.ViewModels.Framework.AbstractViewModel" />
	public class MediaPermissionViewModel : AbstractViewModel
    {
        #region fields

        MediaService _mediaService;

        /// <summary>
        /// Last known photo permission status, written by the constructor, the command and
        /// OnAppearing; the command reads it to choose between opening settings and asking again.
        /// </summary>
        private PermissionStatus _permission;
        /// <summary>
        /// Runs only when a request made by the command returns Granted; the check in OnAppearing
        /// never invokes it.
        /// </summary>
        private Action _nextAction;

        #endregion

        #region properties

        private string _permissionTekst;
        /// <summary>
        /// Gets or sets the permission tekst.
        /// </summary>
        /// <value>
        /// The permission tekst.
        /// </value>
        public string PermissionTekst
        {
            get => _permissionTekst;
            set
            {
                // Ordinal equality stops PropertyChanged from being raised when the text has not
                // changed; two nulls also count as equal.
                if (string.Equals(_permissionTekst, value, StringComparison.Ordinal))
                    return;

                _permissionTekst = value;
                OnPropertyChanged();
            }
        }

        private string _primaryButtonTekst;
        /// <summary>
        /// Gets or sets the button tekst.
        /// </summary>
        /// <value>
        /// The button tekst.
        /// </value>
        public string PrimaryButtonTekst
        {
            get => _primaryButtonTekst;
            set
            {
                if (string.Equals(_primaryButtonTekst, value, StringComparison.Ordinal))
                    return;

                _primaryButtonTekst = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// Gets the get permissions command.
        /// </summary>
        /// <value>
        /// The get permissions command.
        /// </value>
        public ICommand GetPermissionsCommand =>
            new Command(
                async () =>
                {
                    // Once the status is Denied, a tap opens the system settings page rather than
                    // requesting permission again.
                    if (_permission == PermissionStatus.Denied)
                    {
                        AppInfo.ShowSettingsUI();
                    }
                    else
                    {
                        // The result is stored so that the next tap and the text choice below both
                        // use the new status.
                        _permission = await _mediaService.RequestPhotoPermission();
                        if (_permission == PermissionStatus.Granted)
                        {
                            _nextAction.Invoke();
                        }
                        else
                        {
                            // Any result other than Granted, not only Denied, switches to the
                            // IN049/KN033 texts.
                            PermissionTekst = Resources.Resources.IN049;
                            PrimaryButtonTekst = Resources.Resources.KN033;
                        }
                    }
                    return;
                }
            );

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaPermissionViewModel"/> class.
        /// </summary>
        /// <param name="permission">The current permission status.</param>
        /// <param name="nextAction">The action to run once permission is granted.</param>
        public MediaPermissionViewModel(PermissionStatus permission, Action nextAction)
            : base(null)
        {
            _mediaService = new MediaService();

            _nextAction = nextAction;

            _permission = permission;

            // The IN048/KN031 pair is the default and is replaced below when the starting status
            // is Denied.
            PermissionTekst = Resources.Resources.IN048;
            PrimaryButtonTekst = Resources.Resources.KN031;

            if (_permission == PermissionStatus.Denied)
            {
                PermissionTekst = Resources.Resources.IN049;
                PrimaryButtonTekst = Resources.Resources.KN033;
            }

        }

        #endregion

        #region methods

        /// <summary>
        /// Called when the View is appearing.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including a return from the settings page. Statuses other
            // than Denied or Granted leave the current texts unchanged.
            _permission = await _mediaService.CheckPhotoPermission();
            if (_permission == PermissionStatus.Denied)
            {
                PermissionTekst = Resources.Resources.IN049;
                PrimaryButtonTekst = Resources.Resources.KN033;

            }
            else if (_permission == PermissionStatus.Granted)
            {
                PermissionTekst = Resources.Resources.IN048;
                PrimaryButtonTekst = Resources.Resources.KN031;
            }
        }

        #endregion

    }
}
