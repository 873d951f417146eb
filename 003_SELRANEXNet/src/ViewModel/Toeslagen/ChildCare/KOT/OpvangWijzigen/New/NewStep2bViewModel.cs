/*
 * View model for a step that offers a list of selectable options. Init resets the weekday hours
 * and the previous answer on the shared NewIdentityModel. It then fills SelectorOptions either
 * with three default options or with the model's own SelectionItems. Setting SelectedOption
 * records the choice and updates every option's Selected flag. The command only marks the view
 * model as changed.
 */
using SELRANEX.Net.Services.Services;
using SELRANEX.Net.ViewModel.Framework;
using System;
using System.Threading.Tasks;
using SELRANEX.Net.ViewModel.Services.Services;
using SELRANEX.Net.i18n;
using Xamarin.Forms;
using BraroNix.src.ObritecEntry;
using BraroNix.src.ObritecPicker;
using SELRANEX.Net.View.Pages.Toeslagen.OpvangWijzigen.New;

namespace SELRANEX.Net.ViewModel.Toeslagen.ChildCare.KOT.OpvangWijzigen.New
{
    public class NewStep2bViewModel : BaseViewModel
    {
        #region Properties

        #region SelectorOptions

        /// <summary>
        /// SelectedOption's setter writes this through SelectionChanged, so assigning it directly
        /// skips the Selected-flag update.
        /// </summary>
        public SelectorOption _selectedOption { get; set; }
        public SelectorOption SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                // IsBusy stays true while the flags are rewritten and is cleared at the end of the
                // setter.
                IsBusy = true;
                SelectionChanged(value);
                if (SelectorOptions != null)
                {
                    foreach (var model in SelectorOptions)
                    {
                        // The option equal to the value is flagged Selected and every other option
                        // is cleared, so a value that matches no item leaves nothing selected.
                        if (model == value)
                        {
                            model.Selected = true;
                        }
                        else
                        {
                            model.Selected = false;
                        }
                    }
                }

                IsBusy = false;
            }
        }

        #endregion

        #region View

                /// <summary>
                /// Each settings object is keyed by its property name through nameof, so renaming a
                /// property changes its key.
                /// </summary>
                public EntryAppSettings Step2bNameEntry { get; set; } = new EntryAppSettings(nameof(Step2bNameEntry));
                public EntryAppSettings Step2bDescriptionEntry { get; set; } = new EntryAppSettings(nameof(Step2bDescriptionEntry));
                public EntryAppSettings Step2bAandeelEntry { get; set; } = new EntryAppSettings(nameof(Step2bAandeelEntry));
                public EntryAppSettings Step2bQuestionEntry { get; set; } = new EntryAppSettings(nameof(Step2bQuestionEntry));
                public PickerAppSettings Step2bTypePicker { get; set; } = new PickerAppSettings(nameof(Step2bTypePicker));

                #endregion

                #endregion

                #region Commands

        #region SelectionChangedCommand

                public Command SelectionChangedCommand { get; private set; }

                void SelectionChangedCommandMethod()
                {
                    try
                    {
                        
                        // Marks the view model as changed whenever the command runs. Any exception
                        // is reported through TrackException and not rethrown.
                        IsChanged = true;
                    }
                    catch (Exception ex)
                    {

                        TrackException(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Error", "Unknown errror" } });
                    }
                }

        #endregion
        
        #endregion

        #region Initialization

        /// <summary>
        /// The command is created here, so it exists before Init runs.
        /// </summary>
        public NewStep2bViewModel()
        {
            //Commands       
            SelectionChangedCommand = new Command(SelectionChangedCommandMethod);
        }

        public override async Task Init()
        {
            IsBusy = true;

            // Each Init clears the five weekday hour values and the stored answer, so the step
            // starts without them.
            NewIdentityModel.AanbiederScreening.UrenMaandag = null;
            NewIdentityModel.AanbiederScreening.UrenDinsdag = null;
            NewIdentityModel.AanbiederScreening.UrenWoensdag = null;
            NewIdentityModel.AanbiederScreening.UrenDonderdag = null;
            NewIdentityModel.AanbiederScreening.UrenVrijdag = null;
            
            NewIdentityModel.WijzigingKindvoorziening.Answa = null;
            //Dummy Data
            if (NewIdentityModel.WijzigingKindvoorziening.SelectionItems == null || NewIdentityModel.WijzigingKindvoorziening.SelectionItems.Count == 0)
            {
                // Fallback used when the model has no items: three options weighted 1 to 3, and
                // the first label is translated from LB195.
                SelectorOptions = new()
                {
                    new SelectorOption { Weight = 1, Id = TranslateExtension.GetTranslation("LB195"), IsHtml = false, ShowSeperator = false },
                    new SelectorOption { Weight = 2, Id = "Particulier", IsHtml = false, ShowSeperator = false },
                    new SelectorOption { Weight = 3, Id = "Gastouderopvang", IsHtml = false, ShowSeperator = false },
                };
            }
            else
            {
                // SelectorOption is a class, so the weights set below change the option objects
                // held in the model's SelectionItems.
                SelectorOptions = NewIdentityModel.WijzigingKindvoorziening.SelectionItems;
              
                
                int added = 2;
                for (int i = 0; i < SelectorOptions.Count; i++)
                {
                   if (String.IsNullOrWhiteSpace(SelectorOptions[i].SelectionMainText))
                    {
                        // Only items with blank main text get a weight of index plus 2. For
                        // example, blank items at indexes 0 and 3 get weights 2 and 5, and the
                        // other items keep their own weights.
                        SelectorOptions[i].Weight = (i + added);
                    }    
                   
                }
            }

            IsBusy = false;
        }

        #endregion

        #region Methods

        #region SelectionChanged

                /// <summary>
                /// Stores the choice only. The SelectedOption setter updates the flags.
                /// </summary>
                private void SelectionChanged(SelectorOption selectorOption)
                {
                    _selectedOption = selectorOption;
                }

        #endregion

        #endregion

        #region Dispose

        #endregion
    }
}
