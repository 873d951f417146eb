/*
 * Turns one child model into schema view models: one per institution, each with two swimlanes
 * whose ranges are that institution's partial-year periods. The constructor stores the child and
 * runs the conversion once. Tapping a clickable range runs EntryTappedCommand, which finds the
 * institution, gathers the periods that start in the same month and the same half of the month,
 * and pushes a popup listing their details. Kind must not be null, because Naam, Title and the
 * conversion all read it directly.
 */
namespace SELRANEX.Net.View.ViewModels.Toeslagen
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using SELRANEX.Net.Configuration;
    using SELRANEX.Net.Data.Models.Toeslagen;
    using SELRANEX.Net.Helpers;
    using SELRANEX.Net.Resources;
    using SELRANEX.Net.View.Controls.Views;
    using SELRANEX.Net.View.Pages;
    using SELRANEX.Net.View.ViewModels.Framework;

    using Rg.Plugins.Popup.Services;

    using Xamarin.Forms;

    /// <summary>
    /// The ToeslagenSchemaViewModel.
    /// </summary>
    public class ToeslagenSchemaViewModel : AbstractViewModel
    {
        /// <summary>
        /// The kind
        /// </summary>
        private KotKlantbeeldKindModel kind;

        /// <summary>
        /// The infoText
        /// </summary>
        private string infoText;

        /// <summary>
        /// The koi schemas
        /// </summary>
        private List<KoiSchemaViewModel> koiSchemas = new List<KoiSchemaViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ToeslagenSchemaViewModel"/> class.
        /// </summary>
        /// <param name="kind">The kind.</param>
        public ToeslagenSchemaViewModel(KotKlantbeeldKindModel kind)
            : base(null)
        {
            // Kind has to be set before the conversion, because ConvertModelToVM walks
            // Kind.Instellingen.
            Kind = kind;
            // The conversion appends to the list created at the field declaration and raises no
            // KoiSchemas notification. Calling it a second time would add every institution again.
            ConvertModelToVM();
        }

        #region properties

        /// <summary>
        /// Gets the kind.
        /// </summary>
        /// <value>
        /// The kind.
        /// </value>
        public KotKlantbeeldKindModel Kind
        {
            get
            {
                return kind;
            }

            private set
            {
                if (Equals(kind, value))
                {
                    return;
                }

                kind = value;
                // Naam and Title have no setters and are computed from Kind, so they are notified
                // here.
                OnPropertyChanged("Naam");
                OnPropertyChanged("Title");
                OnPropertyChanged("Kind");
            }
        }

        /// <summary>
        /// Gets or sets the information text.
        /// </summary>
        /// <value>
        /// The information text.
        /// </value>
        public string InfoText
        {
            get
            {
                return infoText;
            }

            set
            {
                if (string.Equals(infoText, value, StringComparison.Ordinal))
                {
                    return;
                }

                infoText = value;
                // ShowInfoText is derived from InfoText, so it is notified as well. The ordinal
                // comparison treats null and "" as different values, so changing one to the other
                // raises both notifications even though ShowInfoText stays false.
                OnPropertyChanged("ShowInfoText");
                OnPropertyChanged("InfoText");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has wijzigen command.
        /// </summary>
        public bool HasWijzigenCommand
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is show information text.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is show information text; otherwise, <c>false</c>.
        /// </value>
        public bool ShowInfoText
        {
            get
            {
                return !string.IsNullOrEmpty(InfoText);
            }
        }

        /// <summary>
        /// Gets or sets the koi schemas.
        /// </summary>
        /// <value>
        /// The koi schemas.
        /// </value>
        public List<KoiSchemaViewModel> KoiSchemas
        {
            get
            {
                return koiSchemas;
            }

            set
            {
                // Lists are compared by reference, so assigning a new list with the same items
                // still notifies. Adding items to the current list raises nothing.
                if (Equals(koiSchemas, value))
                {
                    return;
                }

                koiSchemas = value;
                OnPropertyChanged("KoiSchemas");
            }
        }

        /// <summary>
        /// Gets the naam.
        /// </summary>
        public string Naam
        {
            get
            {
                return Kind.VolledigeNaam;
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title
        {
            get
            {
                // Naam fills the {0} placeholder of the LA022 format.
                return string.Format(Resources.LA022, Naam);
            }
        }

        /// <summary>
        /// Gets the entry tapped command.
        /// </summary>
        public ICommand EntryTappedCommand
        {
            get
            {
                // Each read of the property builds a new Command. Entries that are not clickable
                // are ignored.
                return new Command<SchemaViewEntryTappedParameter>(async (deeljaarEntry) =>
                {
                    // deeljaarEntry = The command parameter that is sent
                    if (deeljaarEntry.IsClickable)
                    {
                        await GetAndShowDeeljaarDetails(deeljaarEntry);
                    }
                });
            }
        }
        #endregion

        #region functions

        /// <summary>
        /// Gets the and show deeljaar details.
        /// </summary>
        /// <param name="deeljaarEntry">The deeljaar entry.</param>
        /// <returns>A awaitable task.</returns>
        private async Task GetAndShowDeeljaarDetails(SchemaViewEntryTappedParameter deeljaarEntry)
        {
            // The cast succeeds because ConvertModelToVM sets each range's Parameter to its period
            // model. An entry carrying any other type would throw InvalidCastException.
            var clickedDeeljaar = (KotKlantbeeldInstellingDeeljaarModel)deeljaarEntry.Parameter;
            bool clickedDeeljaarIsRechterHelft = DeeljaarValtInRechterHelft(clickedDeeljaar);
            // Looks up the institution whose Id equals the tapped period's Id. Single throws
            // InvalidOperationException if no institution matches or if more than one does.
            var instelling = Kind.Instellingen.Single(x => x.Id.Equals(clickedDeeljaar.Id));
            // Only the month is compared, not the year, and the half must match the tapped period.
            // For example, a tap on a period from 10 to 31 March (right half) also picks up 16 to
            // 31 March but leaves out 1 to 15 March (start day below 8).
            var deeljaren = instelling.Deeljaren.Where(x => x.IngangsDatum.Month == clickedDeeljaar.IngangsDatum.Date.Month && DeeljaarValtInRechterHelft(x) == clickedDeeljaarIsRechterHelft).ToList();

            var deeljarenDetails = new List<DeeljaarDetailViewModel>();
            foreach (var deeljaar in deeljaren)
            {
                // A period counts as capped if its hours or its rate exceed the capped value.
                // Unlike the swimlane flag, this test does not require Aftoppingstekst to be
                // non-null, so Text can be null.
                bool isAfgetopt = deeljaar.AantalUren > deeljaar.AantalUrenAfgetopt || deeljaar.Uurtarief > deeljaar.UurtariefAfgetopt;
                string opvangsoort = OpvangBeschrijvingHelper.BepaalOpvangBeschrijving(instelling.InstellingSoort, deeljaar.OpvangType);

                var deeljaarDetail = new DeeljaarDetailViewModel
                {
                    Title = string.Format(Resources.LA019, deeljaar.IngangsDatum.ToString(GlobalAppSettings.Settings.DateFormat), deeljaar.EindDatum.ToString(GlobalAppSettings.Settings.DateFormat)),
                    SubTitel = string.Format(Resources.LA020, deeljaar.AantalUren, deeljaar.Uurtarief.ToString("N"), opvangsoort),
                    Text = isAfgetopt ? deeljaar.Aftoppingstekst : string.Empty
                };
                // When Text is empty, the accessibility string still ends with ". ".
                deeljaarDetail.A11y = deeljaarDetail.Title + ". " + deeljaarDetail.SubTitel + ". " + deeljaarDetail.Text;
                deeljarenDetails.Add(deeljaarDetail);
            }

            // The close command pops every popup on the stack, not only this one.
            var viewmodel = new MultiDetailPopupViewModel
            {
                CloseButtonText = Resources.KN010,
                CloseCommand = new Command(async () => await PopupNavigation.Instance.PopAllAsync()),
                DeeljarenDetails = deeljarenDetails
            };

            await PopupNavigation.Instance.PushAsync(new MultiDetailPopupPage(viewmodel));
        }

        /// <summary>
        /// Deeljaars the valt in rechter helft.
        /// </summary>
        /// <param name="deeljaar">The deeljaar.</param>
        /// <returns>True/false to indicate of a deeljaar start in the right half of a month.</returns>
        private bool DeeljaarValtInRechterHelft(KotKlantbeeldInstellingDeeljaarModel deeljaar)
        {
            // A period is in the right half when it starts on day 8 or later and ends on day 16 or
            // later. For example, 16–31 gives true, 1–31 gives false (start too early) and 8–15
            // gives false (end too early).
            return deeljaar.IngangsDatum.Day >= 8 && deeljaar.IngangsDatum.Day <= 31 && deeljaar.EindDatum.Day >= 16 && deeljaar.EindDatum.Day <= 31;
        }

        /// <summary>
        /// Converts the kind to koi schema.
        /// </summary>
        private void ConvertModelToVM()
        {
            foreach (var instelling in Kind.Instellingen)
            {
                // Foreign institutions get the LA034 label and all others get LA033. Either label
                // is followed by ": " and the institution Id.
                string lrkVolgende = instelling.IsBuitenlandseInstelling ? Resources.LA034 + ": " + instelling.Id : Resources.LA033 + ": " + instelling.Id;

                var koiSchema = new KoiSchemaViewModel
                {
                    Naam = instelling.Naam,
                    Lrk = lrkVolgende
                };

                // The schema is added before its swimlanes are filled. Because the list holds a
                // reference, the lanes added below still show up in it.
                KoiSchemas.Add(koiSchema);

                // Despite the variable name, this first lane (title LA236) shows each period's
                // hours and carries the accessibility text. The second lane shows the hourly rate.
                var opmerkingen = new SwimlaneViewModel
                {
                    Title = Resources.LA236
                };
                koiSchema.Swimlanes.Add(opmerkingen);

                var uren = new SwimlaneViewModel
                {
                    Title = Resources.LA024
                };
                koiSchema.Swimlanes.Add(uren);

                foreach (var deeljaar in instelling.Deeljaren)
                {
                    // The flag needs a non-null capping text and either hours or rate above the
                    // capped value. For example, 40 hours against 35 capped, with a text present,
                    // gives true.
                    bool afgetopt = deeljaar.Aftoppingstekst != null &&
                                    ((deeljaar.AantalUren > deeljaar.AantalUrenAfgetopt) ||
                                    (deeljaar.Uurtarief > deeljaar.UurtariefAfgetopt));

                    // This Dutch format is fixed in code, not taken from Resources.
                    // ToShortDateString follows the current culture, whereas the popup uses
                    // GlobalAppSettings' DateFormat.
                    string descriptionFormat = "van {0} tot en met {1} is het aantal uren opvang {2} bij {3} met LRK {4} voor een uurtarief van {5} euro";
                    string a11yText = string.Format(descriptionFormat, 
                        deeljaar.IngangsDatum.ToShortDateString(), 
                        deeljaar.EindDatum.ToShortDateString(), 
                        deeljaar.AantalUren, 
                        instelling.Naam, 
                        instelling.Id, 
                        deeljaar.Uurtarief);

                    opmerkingen.Ranges.Add(new SwimlaneRangeViewModel
                    {
                        StartDate = deeljaar.IngangsDatum,
                        EndDate = deeljaar.EindDatum,
                        Value = deeljaar.AantalUren.ToString(),
                        Parameter = deeljaar,
                        IsAfgetopt = afgetopt,
                        A11yText = a11yText
                    });

                    // The rate is formatted with "N" in the current culture, and no A11yText is
                    // set for this lane. Both lanes carry the same period as Parameter, so a tap
                    // in either one opens the same popup group.
                    uren.Ranges.Add(new SwimlaneRangeViewModel
                    {
                        StartDate = deeljaar.IngangsDatum,
                        EndDate = deeljaar.EindDatum,
                        Value = deeljaar.Uurtarief.ToString("N"),
                        Parameter = deeljaar,
                        IsAfgetopt = afgetopt
                    });
                }
            }
        }
        #endregion
    }
}
