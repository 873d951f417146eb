using System.Threading.Tasks;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.Pages.FotoUpload;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.FotoUpload
{
    /// <summary>
    /// Starts choosing a child's photo: the photo page when the app may read the pictures,
    /// otherwise first the permission page, which is replaced by the photo page once access is
    /// given.
    /// </summary>
    public class FotoUploadController : BaseController
    {
        private readonly MediaService _mediaService = new MediaService();
        private KindViewModel _kind;
        private Toeslag _toeslag;

        public async Task<Page> Start(KindViewModel kind, Toeslag toeslag)
        {
            _kind = kind;
            _toeslag = toeslag;

            var permission = await _mediaService.CheckPhotoPermission();
            if (permission == PermissionStatus.Granted)
            {
                return CreateFotoUploadPage();
            }

            return new MediaPermissionPage { BindingContext = new MediaPermissionViewModel(permission, PermissionGranted) };
        }

        private Page CreateFotoUploadPage()
        {
            return new FotoUploadPage { BindingContext = new FotoUploadViewModel(_kind, _toeslag, _mediaService) };
        }

        /// <summary>
        /// async void, because it is the permission page's Action. Going back from the photo page
        /// leads to where the flow started.
        /// </summary>
        private async void PermissionGranted()
        {
            var permissionPage = GetCurrentPage();
            await permissionPage.Navigation.PushAsync(CreateFotoUploadPage());
            permissionPage.Navigation.RemovePage(permissionPage);
        }
    }
}
