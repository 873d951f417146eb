using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Data;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Services;
using SELRANEX.Net.Services.Security;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.FotoUpload
{
    /// <summary>
    /// Shows a child's photo and lets the user choose one. The photo is stored encrypted under the
    /// hash of the child's BSN, where the overview reads it.
    /// </summary>
    public class FotoUploadViewModel : AbstractViewModel
    {
        private readonly MediaService _mediaService;
        private readonly Toeslag _toeslag;
        private readonly string _fileName;

        private ImageSource _photoPath;
        private bool _imageAvailable;
        private bool _imageDeleted;

        public FotoUploadViewModel(KindViewModel kind, Toeslag toeslag, MediaService mediaService) : base(null)
        {
            _mediaService = mediaService;
            _toeslag = toeslag;
            _fileName = HashingService.ComputeSha256Hash(kind.BSN) + ".png";
            PageTitle = kind.VolledigeNaam;

            if (LocalStorage.FileExists(_fileName))
            {
                try
                {
                    ShowPhoto(LocalStorage.ReadEncryptedImage(_fileName));
                }
                catch (Exception ex)
                {
                    // A photo that can no longer be read (for example stored under an earlier
                    // key) is removed, so the overview stops trying it too.
                    Analytics.TrackHandledException(ex);
                    LocalStorage.RemoveFile(_fileName);
                    ImageDeleted = true;
                }
            }
        }

        public string PageTitle { get; }

        public ImageSource PhotoPath
        {
            get => _photoPath;
            private set
            {
                if (Equals(_photoPath, value))
                    return;
                _photoPath = value;
                OnPropertyChanged(nameof(PhotoPath));
            }
        }

        public bool ImageAvailable
        {
            get => _imageAvailable;
            private set
            {
                if (_imageAvailable == value)
                    return;
                _imageAvailable = value;
                OnPropertyChanged(nameof(ImageAvailable));
                OnPropertyChanged(nameof(ImageUnavailable));
            }
        }

        /// <summary>
        /// The stored photo could not be read and was removed.
        /// </summary>
        public bool ImageDeleted
        {
            get => _imageDeleted;
            private set
            {
                if (_imageDeleted == value)
                    return;
                _imageDeleted = value;
                OnPropertyChanged(nameof(ImageDeleted));
                OnPropertyChanged(nameof(ImageUnavailable));
            }
        }

        public bool ImageUnavailable => !ImageAvailable && !ImageDeleted;

        public ICommand ChoosePictureCommand => AnalyticsCommandFromTask(nameof(ChoosePictureCommand), PickPictureAsync);

        public ICommand ChangePictureCommand => AnalyticsCommandFromTask(nameof(ChangePictureCommand), PickPictureAsync);

        public ICommand DoneCommand => new Command(async () => await Navigation.PopAsync());

        /// <summary>
        /// Picking nothing leaves the photo as it was.
        /// </summary>
        private async Task PickPictureAsync()
        {
            var photo = await _mediaService.PickPhotoAsync();
            if (photo == null)
            {
                return;
            }

            LocalStorage.WriteEncryptedImage(_fileName, photo);
            Analytics.TrackEvent("Diversen", "FotoGekozen", _toeslag.ToString());

            ShowPhoto(photo);
            ImageDeleted = false;
        }

        private void ShowPhoto(byte[] photo)
        {
            // The stream factory makes a new stream over the bytes each time the image is read.
            PhotoPath = ImageSource.FromStream(() => new MemoryStream(photo));
            ImageAvailable = true;
        }
    }
}
