/*
 * Builds a one-schema timeline of monthly amounts and, when an entry is tapped, shows a popup with
 * the related periods. The constructor stores the amounts and turns each into a range on a single
 * swimlane. Each range keeps its source model as Parameter. The tap handler casts that model back,
 * gathers the periods that belong with it, and pushes a multi-detail popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.Controls.Views;
using SELRANEX.Net.View.Pages;
using SELRANEX.Net.View.ViewModels.Framework;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Toeslagen
{
    public class MaandOverviewSchemaViewModel : AbstractViewModel
    {
        /// <summary>
        /// Read both when the schema is built and on every tap; only the reference is stored, so
        /// later changes to the caller's list change which periods a tap finds.
        /// </summary>
        private readonly List<KlantbeeldMaandbedragModel> _maandbedragen;
        private string _infoText;
        private string _title;
        private List<KoiSchemaViewModel> _koiSchemas = new List<KoiSchemaViewModel>();

        public MaandOverviewSchemaViewModel(List<KlantbeeldMaandbedragModel> maandbedragen, string title) : base(null)
        {
            // Must be assigned before ConvertModelToVM, which iterates it.
            _maandbedragen = maandbedragen;
            ConvertModelToVM();
            InfoText = Resources.Resources.LA021;
            Title = title;
        }

        public string InfoText
        {
            get => _infoText;
            set
            {
                if (string.Equals(_infoText, value, StringComparison.Ordinal)) return;
                _infoText = value;
                // ShowInfoText derives from InfoText, so its change is announced here too.
                OnPropertyChanged(nameof(ShowInfoText));
                OnPropertyChanged();
            }
        }

        public bool ShowInfoText => !string.IsNullOrEmpty(InfoText);

        public List<KoiSchemaViewModel> KoiSchemas
        {
            get => _koiSchemas;
            set
            {
                if (Equals(_koiSchemas, value)) return;
                _koiSchemas = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                OnPropertyChanged();
            }
        }
        
        public ICommand EntryTappedCommand => new Command<SchemaViewEntryTappedParameter>(async deeljaarEntry =>
        {
            // Taps on entries marked not clickable are ignored.
            if (!deeljaarEntry.IsClickable) return;
            await GetAndShowDeeljaarDetails(deeljaarEntry);
        });

        private async Task GetAndShowDeeljaarDetails(SchemaViewEntryTappedParameter deeljaarEntry)
        {
            // The cast expects the model placed in Parameter when the ranges were built; any other
            // type throws InvalidCastException.
            var deeljaar = (KlantbeeldMaandbedragModel) deeljaarEntry.Parameter;
            var clickedDeeljaarIsRechterHelft = DeeljaarValtInRechterHelft(deeljaar);
            // Groups periods that start in the same calendar month (the year is not compared) and
            // fall in the same half; e.g. a tap on 16–31 March gathers every right-half period
            // starting in March.
            var deeljaren = _maandbedragen.Where(x => x.StartDatum.Month == deeljaar.StartDatum.Date.Month &&
                                                      DeeljaarValtInRechterHelft(x) == clickedDeeljaarIsRechterHelft).ToList();

            var deeljaarViewModels = new List<DeeljaarDetailViewModel>();
            
            foreach (var d in deeljaren)
            {
                var detailsItem = new DeeljaarDetailViewModel
                {
                    Title = string.Format(Resources.Resources.LA019, d.StartDatum.ToString(GlobalAppSettings.Settings.DateFormat), d.EindDatum.ToString(GlobalAppSettings.Settings.DateFormat)),
                    SubTitel = string.Format(Resources.Resources.LA078, d.Bedrag.ToString("N0")), 
                };
                detailsItem.A11y = $"{detailsItem.Title} is het maandbedrag {d.Bedrag} euro";
                deeljaarViewModels.Add(detailsItem);
            }

            // The close command pops every popup on the stack, not only this one.
            var multiDetailPopupViewModel = new MultiDetailPopupViewModel
            {
                CloseButtonText = Resources.Resources.KN010,
                CloseCommand = new Command(async () => await PopupNavigation.Instance.PopAllAsync()),
                DeeljarenDetails = deeljaarViewModels
            };
            await PopupNavigation.Instance.PushAsync(new MultiDetailPopupPage(multiDetailPopupViewModel));
        }

        private bool DeeljaarValtInRechterHelft(KlantbeeldMaandbedragModel deeljaar)
        {
            // A period is in the right half when its start day is 8–31 and its end day is 16–31;
            // e.g. 10–20 Jan qualifies, while 10–12 Jan (end day 12) and 1–15 Jan do not.
            return deeljaar.StartDatum.Day >= 8 && deeljaar.StartDatum.Day <= 31 && 
                   deeljaar.EindDatum.Day >= 16 && deeljaar.EindDatum.Day <= 31;
        }

        private void ConvertModelToVM()
        {
            var schema = new KoiSchemaViewModel
            {
                Naam = " "
            };

            // Adds to the existing list directly, so no KoiSchemas change notification is raised.
            KoiSchemas.Add(schema);

            var naastGelegenSwimlane = new SwimlaneViewModel
            {
                Title = Resources.Resources.LA025
            };

            schema.Swimlanes.Add(naastGelegenSwimlane);

            foreach (var m in _maandbedragen)
            {
                // Uses the current culture's short date format, unlike the popup, which uses the
                // configured DateFormat.
                var a11TekstNaastGelegen = $"van {m.StartDatum.ToShortDateString()} tot en met {m.EindDatum.ToShortDateString()} is het maandbedrag {m.Bedrag} euro";

                // N0 shows the amount grouped and rounded to whole units; Parameter keeps the
                // model for the tap handler.
                naastGelegenSwimlane.Ranges.Add(
                    new SwimlaneRangeViewModel
                    {
                        StartDate = m.StartDatum,
                        EndDate = m.EindDatum,
                        Value = m.Bedrag.ToString("N0"),
                        Parameter = m,
                        A11yText = a11TekstNaastGelegen
                    }
                );
            }
        }
    }
}
