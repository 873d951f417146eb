/*
 * Drives a two-stage feedback popup. The user first picks one of five emoji ratings, then either
 * goes straight to a review request or writes free text, which is tracked and answered with a
 * thank-you popup. State decides which stage an instance serves. The writing stage is a fresh
 * instance, pushed after all popups are popped, so it starts with no chosen emoji and a full
 * 500-character counter. Commands are rebuilt on every get, so setters that change state or
 * selection raise a change for OkCommand; the view then fetches a new command and re-runs
 * ValidateInput.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using BraroNix.Analytics;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.Pages;
using SELRANEX.Net.View.Pages.Framework;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SELRANEX.Net.View.ViewModels
{
    public class FeedbackPopupViewModel : INotifyPropertyChanged
    {
        private readonly FeedbackService _feedbackService;
        private string _feedbackText;
        private string _title;
        private string _text;
        private string _okButtonText;
        /// <summary>
        /// Starts at the same 500-character limit that EditorTextChangedCommand counts down from;
        /// changes to FeedbackText do not touch it.
        /// </summary>
        private int _remainingCharacterAllowed = 500;
        private FeedbackState _state;
        private SelectorItemViewModel _chosenEmoji;
        /// <summary>
        /// The five rating choices, Option 1 to 5, each starting with its unselected image;
        /// EmojiSelectionChangedCommand swaps CurrentImage between the two images.
        /// </summary>
        private List<SelectorItemViewModel> _emojiSelectors = new List<SelectorItemViewModel>()
        {
            new SelectorItemViewModel
            {
                Naam = "Slecht",
                Option = 1,
                SelectedImage = ImageSource.FromFile("emoji_01_active.png"),
                UnselectedImage = ImageSource.FromFile("emoji_01_inactive"),
                CurrentImage = ImageSource.FromFile("emoji_01_inactive"),
            },
            new SelectorItemViewModel
            {
                Naam = "Kan beter",
                Option = 2,
                SelectedImage = ImageSource.FromFile("emoji_02_active.png"),
                UnselectedImage = ImageSource.FromFile("emoji_02_inactive"),
                CurrentImage = ImageSource.FromFile("emoji_02_inactive"),
            },
            new SelectorItemViewModel
            {
                Naam = "Ok",
                Option = 3,
                SelectedImage = ImageSource.FromFile("emoji_03_active.png"),
                UnselectedImage = ImageSource.FromFile("emoji_03_inactive"),
                CurrentImage = ImageSource.FromFile("emoji_03_inactive"),
            },
            new SelectorItemViewModel
            {
                Naam = "Goed",
                Option = 4,
                SelectedImage = ImageSource.FromFile("emoji_04_active.png"),
                UnselectedImage = ImageSource.FromFile("emoji_04_inactive"),
                CurrentImage = ImageSource.FromFile("emoji_04_inactive"),
            },
            new SelectorItemViewModel
            {
                Naam = "Fantastisch",
                Option = 5,
                SelectedImage = ImageSource.FromFile("emoji_05_active.png"),
                UnselectedImage = ImageSource.FromFile("emoji_05_inactive"),
                CurrentImage = ImageSource.FromFile("emoji_05_inactive"),
            },
        };

        public FeedbackPopupViewModel()
        {
            // Resolved from the service container at construction, so the writing-stage instance
            // built in OpenFeedbackPopup gets its own reference the same way.
            _feedbackService = ServiceContainer.Resolve<FeedbackService>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value)) return;

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (string.Equals(_text, value)) return;

                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public string OkButtonText
        {
            get { return _okButtonText; }
            set
            {
                if (string.Equals(_okButtonText, value)) return;

                _okButtonText = value;
                OnPropertyChanged(nameof(OkButtonText));
            }
        }

        public int RemainingCharacterAllowed
        {
            get { return _remainingCharacterAllowed; }
            set
            {
                if (_remainingCharacterAllowed == value) return;

                _remainingCharacterAllowed = value;
                OnPropertyChanged(nameof(RemainingCharacterAllowed));
            }
        }

        public FeedbackState State
        {
            get { return _state; }
            set
            {
                if (_state == value) return;

                _state = value;
                // IsSelectingEmoji is computed from State and OkCommand's CanExecute depends on
                // it, so both are announced along with State itself.
                OnPropertyChanged(nameof(IsSelectingEmoji));
                OnPropertyChanged(nameof(OkCommand));
                OnPropertyChanged(nameof(State));
            }
        }

        public bool IsSelectingEmoji => State == FeedbackState.SelectingEmoji;

        public SelectorItemViewModel ChosenEmoji
        {
            get { return _chosenEmoji; }
            set
            {
                // Whether ValidateInput passes in the selecting stage depends on this value, hence
                // the OkCommand notification.
                if (Equals(_chosenEmoji, value)) return;

                _chosenEmoji = value;
                OnPropertyChanged(nameof(OkCommand));
                OnPropertyChanged(nameof(ChosenEmoji));
            }
        }

        public string FeedbackText
        {
            get { return _feedbackText; }
            set
            {
                if (string.Equals(_feedbackText, value)) return;

                // At exactly 100 characters the last space becomes a line break and the length
                // stays 100; e.g. if the last space is at index 95, the result is characters 0 to
                // 94, a newline, then characters 96 to 99. Any other length, or text without a
                // space, is stored as given.
                if (value.Length == 100 && value.Contains(" "))
                {
                    var lastIndexOfSpace = value.LastIndexOf(" ");
                    _feedbackText = value.Substring(0, lastIndexOfSpace) + "\n" + value.Substring(lastIndexOfSpace + 1);
                    OnPropertyChanged(nameof(FeedbackText));
                }
                else
                {
                    _feedbackText = value;
                    OnPropertyChanged(nameof(FeedbackText));
                }
            }
        }

        public double WidthRequest
        {
            get
            {
                // Tablets and landscape screens get a fixed 500-unit width; otherwise -1, which is
                // the Xamarin.Forms value for no explicit width request.
                if (Device.Idiom == TargetIdiom.Tablet || DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
                {
                    return 500;
                }
                else
                {
                    return -1;
                }
            }
        }

        public List<SelectorItemViewModel> EmojiSelectors
        {
            get { return _emojiSelectors; }
            set
            {
                if (Equals(_emojiSelectors, value)) return;

                _emojiSelectors = value;
                OnPropertyChanged(nameof(EmojiSelectionChangedCommand));
                OnPropertyChanged(nameof(EmojiSelectors));
            }
        }

        public ICommand EmojiSelectionChangedCommand
        {
            get
            {
                // A new Command is built on each get, which is why the EmojiSelectors setter
                // raises this property's change.
                return new Command<SelectorItemViewModel>(selector =>
                {
                    var alreadySelectedEmoji = EmojiSelectors.Find(x => x.Selected);
                    if (alreadySelectedEmoji != null)
                    {
                        // Tapping the emoji that is already selected does nothing, so no repeated
                        // analytics event is sent.
                        if (selector.Option.Equals(alreadySelectedEmoji.Option)) return;
                    }

                    // Every item is cleared first, so exactly one ends up selected and shows its
                    // active image.
                    EmojiSelectors.ForEach(x =>
                    {
                        x.Selected = false;
                        x.CurrentImage = x.UnselectedImage;
                    });

                    selector.Selected = true;
                    selector.CurrentImage = selector.SelectedImage;
                    // Going through the property setter raises OkCommand's change, so the OK
                    // button re-evaluates once an emoji is picked.
                    ChosenEmoji = selector;

                    Analytics.TrackEvent("FeedbackPopup", "Emoji", $"Emoji {selector.Option} gekozen");
                });
            }
        }

        public ICommand EditorTextChangedCommand
        {
            get
            {
                return new Command<TextChangedEventArgs>(args =>
                {
                    // Null or empty editor text resets the counter to the full 500; otherwise the
                    // counter is 500 minus the length, e.g. 120 characters leave 380.
                    if (string.IsNullOrEmpty(args.NewTextValue))
                    {
                        RemainingCharacterAllowed = 500;
                        return;
                    }

                    var lenghtInput = args.NewTextValue.Length;
                    RemainingCharacterAllowed = 500 - lenghtInput;
                });
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Dismissing from either stage resets the service's counters date before every
                    // popup is popped.
                    _feedbackService.ResetCountersDate();
                    await PopupNavigation.Instance.PopAllAsync();
                });
            }
        }

        public ICommand OkCommand
        {
            get
            {
                return new Command<object>(async args =>
                {
                    // In the selecting stage the action branches on the rating; in the writing
                    // stage the text is tracked and the thank-you popup follows.
                    switch (State)
                    {
                        case FeedbackState.SelectingEmoji:
                            // Options 3 to 5 close everything and ask the service for a review;
                            // options 1 and 2 move on to the writing stage. ValidateInput keeps
                            // the bound command disabled in this stage until an emoji is chosen.
                            if (ChosenEmoji.Option > 2)
                            {
                                await PopupNavigation.Instance.PopAllAsync();
                                _feedbackService.RequestReview(true);
                                return;
                            }
                            await OpenFeedbackPopup();
                            break;
                        case FeedbackState.WritingFeedback:
                            // The typed feedback text itself is sent as the event label.
                            Analytics.TrackEvent("FeedbackPopup", "FeedbackText", FeedbackText);
                            await OpenThankYouPopup();
                            break;
                    }
                }, ValidateInput);
            }
        }

        private async Task OpenFeedbackPopup()
        {
            // This popup is popped along with all others before the writing-stage popup is pushed,
            // so the two stages never show together.
            await PopupNavigation.Instance.
                PopAllAsync();

            // A new instance in the WritingFeedback state; ChosenEmoji is not carried over, and
            // ValidateInput does not need it in that stage.
            var viewModel = new FeedbackPopupViewModel
            {
                Title = Resources.Resources.LA128,
                Text = Resources.Resources.LA119,
                OkButtonText = Resources.Resources.KN004,
                State = FeedbackState.WritingFeedback
            };

            await PopupNavigation.Instance.PushAsync(new FeedbackPopupPage(viewModel));
        }

        private async Task OpenThankYouPopup()
        {
            await PopupNavigation.Instance.
                PopAllAsync();

            var viewModel = new GenericPopupViewModel
            {
                CloseButtonText = Resources.Resources.KN010,
                Text = Resources.Resources.LA117,
                CloseCommand = new Command(async () =>
                {
                    // Closing the thank-you popup records with the service that a review was
                    // requested for this version, then pops every popup.
                    _feedbackService.ReviewRequestedForThisVersion(true);
                    await PopupNavigation.Instance.PopAllAsync();
                }),
                Title = Resources.Resources.LA118
            };

            await PopupNavigation.Instance.PushAsync(new GenericPopupPage(viewModel));
        }

        private bool ValidateInput(object args)
        {
            // && binds tighter than ||, so the command is enabled in the selecting stage only once
            // an emoji is chosen, always in the writing stage, and never in any other state.
            return State == FeedbackState.SelectingEmoji && ChosenEmoji != null || State == FeedbackState.WritingFeedback;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke skips raising when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
