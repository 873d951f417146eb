/*
 * Walks the user through stopping a person's doelgroep as a chain of pages, where each page's view
 * model calls back into the next method of this controller: person, end date, whether the person
 * works, then either start date, work types and income, or an optional income question. Answers
 * build up in private fields, so the callbacks must run in this order and the fields describe only
 * the current pass. GoToSamenvatting turns those fields into two or three DeelWijzigingViewModel
 * entries whose SubmitAction lambdas call PoortInMapperService later, when the summary submits
 * them. Start() begins at person selection, while Start(person, flow) skips that step for a person
 * already chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Entities;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.DoelgroepStatus;
using SELRANEX.Net.View.ViewModels.Framework;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen;
using SELRANEX.Net.View.ViewModels.Toeslagen.KOT.OpvangWijzigen.Samenvatting;

namespace SELRANEX.Net.View.ViewModels.DoelgroepStatus
{
    public class DoelgroepStoppenController : BaseController
    {
        private DoelgroeperSelector _selectedPerson;
        private bool _wijzigingVoorBurgerZelf;
        private DateTime _ingangsdatum;
        private DateTime _startWerkDatum;
        private bool _doelgroeperWerkt;
        private List<DagtaakType> _chosenDagtaken;
        private int _newInkomen;
        private bool _inkomenChanged;
        private string _samenvattingSubtitle;
        private EditFlow _flow;
        private Action _cancelAction;

        /// <summary>
        /// Entry without a chosen person. It fixes the flow to DoelgroepStoppen and sets the cancel
        /// action that every later page of this pass receives, so it must run before
        /// PersonSelected.
        /// </summary>
        public Page Start()
        {
            _flow = EditFlow.DoelgroepStoppen;
            _cancelAction = CancelKotWijziging;

            return new DoelgroepPersonSelectPage
            {
                BindingContext = new DoelgroepPersonSelectViewModel(PersonSelected, _cancelAction)
            };
        }

        /// <summary>
        /// Entry for a person chosen elsewhere. The action-message flow gets its own cancel
        /// handler, and every other flow cancels as a KOT change.
        /// </summary>
        public Page Start(DoelgroeperSelector selectedPerson, EditFlow flow)
        {
            _selectedPerson = selectedPerson;
            // A change counts as the citizen's own when the chosen BSN equals the logged-in
            // citizen's BSN. This flag picks every own-versus-other text further down.
            _wijzigingVoorBurgerZelf = selectedPerson.BSN.Equals(KotKlantbeeldService.Instance.KotKlantbeeld.Burger.BSN);
            _flow = flow;
            // One method group is cast to Action because a conditional expression over two method
            // groups has no type of its own.
            _cancelAction = flow == EditFlow.ActieberichtDoelgroepStoppen ? CancelActieberichtWijziging : (Action)CancelKotWijziging;

            return new DoelgroepSelectDatePage
            {
                BindingContext = new DoelgroepSelectDateViewModel(selectedPerson, DoelgroepStep.Ingangsdatum, IngangsdatumSelected, _cancelAction)
            };
        }

        /// <summary>
        /// Callback of the person page. It repeats the own-citizen check of the second Start and
        /// pushes the end-date page onto the current navigation stack.
        /// </summary>
        public async void PersonSelected(DoelgroeperSelector selectedPerson)
        {
            _selectedPerson = selectedPerson;
            _wijzigingVoorBurgerZelf = selectedPerson.BSN.Equals(KotKlantbeeldService.Instance.KotKlantbeeld.Burger.BSN);

            var p = new DoelgroepSelectDatePage
            {
                BindingContext = new DoelgroepSelectDateViewModel(selectedPerson, DoelgroepStep.Ingangsdatum, IngangsdatumSelected, _cancelAction)
            };

            await GetCurrentPage().Navigation.PushAsync(p);
        }

        public async void IngangsdatumSelected(DateTime ingangsdatum)
        {
            _ingangsdatum = ingangsdatum;

            var p = new DoelgroepJaNeeVraagPage
            {
                BindingContext = new DoelgroepJaNeeVraagViewModel(_selectedPerson, DoelgroepStep.WerkVraag, WerkVraagAnswered, _cancelAction)
            };

            await GetCurrentPage().Navigation.PushAsync(p);
        }

        /// <summary>
        /// Branches on work. A working person goes to the start-date page. A person who does not
        /// work is asked about income only when the end date's year passes IsValidYear; otherwise
        /// the method answers no itself and goes straight to the summary.
        /// </summary>
        public async void WerkVraagAnswered(bool doelgroeperWerkt)
        {
            _doelgroeperWerkt = doelgroeperWerkt;

            if (doelgroeperWerkt)
            {
                var p = new DoelgroepSelectDatePage
                {
                    BindingContext = new DoelgroepSelectDateViewModel(_selectedPerson, DoelgroepStep.StartWerkDatum, StartWerkDateSelected, _cancelAction)
                };

                await GetCurrentPage().Navigation.PushAsync(p);
            }
            else if (IsValidYear(_ingangsdatum))
            {
                var p = new DoelgroepJaNeeVraagPage
                {
                    BindingContext = new DoelgroepJaNeeVraagViewModel(_selectedPerson, DoelgroepStep.InkomenVeranderdVraag, InkomenVeranderdVraagAnswered, _cancelAction)
                };

                await GetCurrentPage().Navigation.PushAsync(p);
            }
            else
            {
                InkomenVeranderdVraagAnswered(false);
            }
        }

        /// <summary>
        /// A yes opens the income page for the end date with step InkomenGeenWerk. A no leaves
        /// _inkomenChanged false, so the summary gets no income entry.
        /// </summary>
        public async void InkomenVeranderdVraagAnswered(bool inkomenVeranderd)
        {
            _inkomenChanged = inkomenVeranderd;

            if (inkomenVeranderd)
            {
                var p = new DoelgroepInkomenPage
                {
                    BindingContext = new DoelgroepInkomenViewModel(_selectedPerson, _ingangsdatum,
                        DoelgroepStep.InkomenGeenWerk, InkomenEntered, _cancelAction) 
                };

                await GetCurrentPage().Navigation.PushAsync(p);
            }
            else
            {
                GoToSamenvatting();
            }
        }

        public async void StartWerkDateSelected(DateTime date)
        {
            _startWerkDatum = date;
            // Clears any income answer from an earlier pass, so income appears in the summary only
            // if InkomenEntered runs after this point.
            _inkomenChanged = false;

            var p = new DoelgroepWorkSelectPage
            {
                BindingContext = new DoelgroepWorkSelectViewModel(_selectedPerson, WorkOptionsChosen, _cancelAction)
            };

            await GetCurrentPage().Navigation.PushAsync(p);
        }
        
        /// <summary>
        /// The income page is offered only when the start-work year passes IsValidYear. Outside
        /// that range the flow ends with no income entry.
        /// </summary>
        public async void WorkOptionsChosen(List<DagtaakType> dagtaken)
        {
            _chosenDagtaken = dagtaken;

            if (IsValidYear(_startWerkDatum))
            {
                var p = new DoelgroepInkomenPage
                {
                    BindingContext = new DoelgroepInkomenViewModel(_selectedPerson, _startWerkDatum,
                        DoelgroepStep.InkomenNaWerken, InkomenEntered, _cancelAction)
                };

                await GetCurrentPage().Navigation.PushAsync(p);
            }
            else
            {
                GoToSamenvatting();
            }
        }

        /// <summary>
        /// Shared by both income pages. Setting _inkomenChanged makes MapDeelwijzigingen add the
        /// income entry and makes the dagtaken entry show the amount.
        /// </summary>
        public void InkomenEntered(int inkomen)
        {
            _newInkomen = inkomen;
            _inkomenChanged = true;
            GoToSamenvatting();
        }

        public async void GoToSamenvatting()
        {
            // This must run before the subtitle is read on the next line:
            // MapDoelgroepDeelwijziging calls GetDoelgroepBeschrijving, and that call is what sets
            // _samenvattingSubtitle.
            var deelWijzigingen = MapDeelwijzigingen();
            var samenvattingController = new SamenvattingController();
            var page = samenvattingController.StartKotSamenvatting(Resources.Resources.LA009, _samenvattingSubtitle,
                _ingangsdatum.Year, _flow, deelWijzigingen);

            await GetCurrentPage().Navigation.PushAsync(page);
        }

        /// <summary>
        /// The list always starts with the doelgroep stop, then holds exactly one of dagtaken start
        /// or dagtaken stop, then income if it changed. Example: not working with no income change
        /// gives two entries; working with income entered gives three.
        /// </summary>
        private List<DeelWijzigingViewModel> MapDeelwijzigingen()
        {
            var deelWijzigingen = new List<DeelWijzigingViewModel>();

            var doelgroepDeelwijziging = MapDoelgroepDeelwijziging();
            deelWijzigingen.Add(doelgroepDeelwijziging);

            if (_doelgroeperWerkt)
            {
                var dagtakenStartenDeelwijziging = MapDagtakenStartenDeelwijzigingen();
                deelWijzigingen.Add(dagtakenStartenDeelwijziging);
            }
            else
            {
                var dagtakenStoppenDeelwijzingen = MapDagtakenStoppenDeelwijzigingen();
                deelWijzigingen.Add(dagtakenStoppenDeelwijzingen);
            }

            if (_inkomenChanged)
            {
                var inkomenDeelwijziging = MapInkomenDeelwijziging();
                deelWijzigingen.Add(inkomenDeelwijziging);
            }

            return deelWijzigingen;
        }

        /// <summary>
        /// Builds the stop-dagtaken entry from a heading line, the new income line when income
        /// changed, and a closing info block. Its submit stops the person's dagtaken from the end
        /// date.
        /// </summary>
        private DeelWijzigingViewModel MapDagtakenStoppenDeelwijzigingen()
        {
            var dagtakenStoppenDeelWijziging = new DeelWijzigingViewModel
            {
                Regels = new List<WijzigingsRegel> {
                    new WijzigingsRegel
                    {
                        Waarde = _wijzigingVoorBurgerZelf
                            ? Resources.Resources.LA188
                            : string.Format(Resources.Resources.LA189, _selectedPerson.Naam)
                    }
                },

                SubmitAction = async () =>
                {
                    // The fields are read when the summary invokes this lambda, not when it is
                    // built, so any value changed in between is the one that gets sent.
                    var result = await PoortInMapperService.Instance.StopDagtaken(_selectedPerson.BSN, _ingangsdatum);
                    return result;
                }
            };

            if (_inkomenChanged)
            {
                dagtakenStoppenDeelWijziging.Regels.Add(new WijzigingsRegel
                {
                    Label = string.Format(Resources.Resources.LA013, _ingangsdatum.Year),
                    Waarde = _newInkomen.ToEuroString()
                });
            }

            var infoBlokMessage = string.Empty;

            // With a toeslagpartner the info block gets a second paragraph after a blank line;
            // without one it holds only the first paragraph.
            if (KotKlantbeeldService.Instance.KotKlantbeeld.Burger.ToeslagPartner != null)
            {
                infoBlokMessage = _wijzigingVoorBurgerZelf
                                      ? string.Format(Resources.Resources.IN027, GetDoelgroepBeschrijving()) + "\n\n" + Resources.Resources.IN036
                                      : string.Format(Resources.Resources.IN028, _selectedPerson.Naam, GetDoelgroepBeschrijving(), _selectedPerson.Naam) +
                                      "\n\n" + string.Format(Resources.Resources.IN037, _selectedPerson.Naam);
            }
            else
            {
                infoBlokMessage = _wijzigingVoorBurgerZelf
                                      ? string.Format(Resources.Resources.IN027, GetDoelgroepBeschrijving())
                                      : string.Format(Resources.Resources.IN028, _selectedPerson.Naam, GetDoelgroepBeschrijving(), _selectedPerson.Naam);
            }

            dagtakenStoppenDeelWijziging.Regels.Add(new WijzigingsRegel
            {
                InfoBlokTitle = _wijzigingVoorBurgerZelf
                                    ? Resources.Resources.LA188
                                    : string.Format(Resources.Resources.LA189, _selectedPerson.Naam),
                InfoBlokMessage = infoBlokMessage
            });

            return dagtakenStoppenDeelWijziging;
        }

        private DeelWijzigingViewModel MapInkomenDeelwijziging()
        {
            // This entry carries only the submit call. The amount is shown on the dagtaken entry's
            // income line, not as lines of its own.
            return new DeelWijzigingViewModel
            {
                SubmitAction = async () =>
                {
                    // When the person does not work, the income belongs to the end date's year.
                    // Example: end date in 2023 and no work gives year 2023.
                    var year = _doelgroeperWerkt ? _startWerkDatum.Year : _ingangsdatum.Year;

                    // When the person works, the year comes from the start-work date instead: a
                    // start date in 2024 sends 2024 with the entered amount.
                    var result = await PoortInMapperService.Instance.UpdateInkomen(_selectedPerson.BSN, year, _newInkomen);
                    return result;
                }
            };
        }

        /// <summary>
        /// Builds the start-dagtaken entry from a start-date line, one line per chosen dagtaak in
        /// the chosen order, and then the income line when income changed.
        /// </summary>
        private DeelWijzigingViewModel MapDagtakenStartenDeelwijzigingen()
        {
            var dagtakenStartenDeelWijziging = new DeelWijzigingViewModel
            {
                Regels = new List<WijzigingsRegel>
                {
                    new WijzigingsRegel
                    {
                        Label = _wijzigingVoorBurgerZelf ? Resources.Resources.LA176 : string.Format(Resources.Resources.LA177, _selectedPerson.Naam),
                        Waarde  = _startWerkDatum.ToAppDateFormat()
                    }
                },

                SubmitAction = async () =>
                {
                    // Each dagtaak goes to the service as its enum number padded to two digits, so
                    // a value of 3 becomes "03".
                    var result = await PoortInMapperService.Instance.StartDagtaken(_selectedPerson.BSN, _startWerkDatum, _chosenDagtaken.Select(x => ((int)x).ToString("D2")).ToList());
                    return result;
                }
            };

            foreach (var dagtaak in _chosenDagtaken)
            {
                var wijzigingsRegel = new WijzigingsRegel
                {
                    Waarde = GetDagtaakBeschrijving(dagtaak)
                };

                dagtakenStartenDeelWijziging.Regels.Add(wijzigingsRegel);
            }

            if (_inkomenChanged)
            {
                dagtakenStartenDeelWijziging.Regels.Add(new WijzigingsRegel
                                                        {
                    Label = string.Format(Resources.Resources.LA013, _startWerkDatum.Year),
                    Waarde = _newInkomen.ToEuroString()
                });
            }

            return dagtakenStartenDeelWijziging;
        }

        /// <summary>
        /// Holds three lines: the name (the citizen's full name when it is their own change), the
        /// masked BSN, and the end date labelled with the doelgroep text. Its submit stops the
        /// doelgroep at the end date.
        /// </summary>
        private DeelWijzigingViewModel MapDoelgroepDeelwijziging()
        {
            return new DeelWijzigingViewModel
            {
                Regels = new List<WijzigingsRegel>
                {
                    new WijzigingsRegel
                    {
                        Label = Resources.Resources.LA010,
                        Waarde = _wijzigingVoorBurgerZelf ? KotKlantbeeldService.Instance.KotKlantbeeld.Burger.VolledigeNaam : _selectedPerson.Naam
                    },
                    new WijzigingsRegel
                    {
                        Label = Resources.Resources.LA011,
                        Waarde = _selectedPerson.BSN.StarredBSN()
                    },
                    new WijzigingsRegel
                    {
                        Label = Resources.Resources.LA028 + " "+ GetDoelgroepBeschrijving(),
                        Waarde = _ingangsdatum.ToAppDateFormat()
                    }
                },

                SubmitAction = async () =>
                {
                    var result = await PoortInMapperService.Instance.StopDoelgroep(_selectedPerson.BSN, 
                        _ingangsdatum);

                    return result;
                }
            };
        }

        /// <summary>
        /// Own-change texts take no name, except the partner-business option, which names the
        /// toeslagpartner. The work page offers that option to the citizen only when a
        /// toeslagpartner exists. Types not listed here give an empty string.
        /// </summary>
        private string GetDagtaakBeschrijving(DagtaakType dagtaak)
        {
            var text = string.Empty;

            switch (dagtaak)
            {
                case DagtaakType.Loondienst:
                    text = _wijzigingVoorBurgerZelf
                               ? Resources.Resources.LA178
                               : string.Format(Resources.Resources.LA182, _selectedPerson.Naam);
                    break;
                case DagtaakType.Onderneming:
                    text = _wijzigingVoorBurgerZelf
                               ? Resources.Resources.LA179
                               : string.Format(Resources.Resources.LA183, _selectedPerson.Naam);
                    break;
                case DagtaakType.OndernemingToeslagpartner:
                    text = _wijzigingVoorBurgerZelf
                               ? string.Format(Resources.Resources.LA180, KotKlantbeeldService.Instance.KotKlantbeeld.Burger.ToeslagPartner.VolledigeNaam)
                               : string.Format(Resources.Resources.LA184, _selectedPerson.Naam);
                    break;
                case DagtaakType.OverigWerk:
                    text = _wijzigingVoorBurgerZelf
                               ? Resources.Resources.LA181
                               : string.Format(Resources.Resources.LA185, _selectedPerson.Naam);
                    break;
            }

            return text;
        }
        
        /// <summary>
        /// Also sets _samenvattingSubtitle as a side effect, and the three traject types share one
        /// text. Any other type returns an empty string and leaves the subtitle as it was.
        /// </summary>
        private string GetDoelgroepBeschrijving()
        {
            var text = string.Empty;

            switch (_selectedPerson.DoelgroepType)
            {
                case DoelgroepType.Inburgeringscursus:
                    text = Resources.Resources.LA192;
                    _samenvattingSubtitle = Resources.Resources.LA199;
                    break;
                case DoelgroepType.Opleiding:
                    text = Resources.Resources.LA191;
                    _samenvattingSubtitle = Resources.Resources.LA198;
                    break;
                case DoelgroepType.TrjactNaarWerkViaGemeente:
                case DoelgroepType.TrajectNaarWerkViaUwv:
                case DoelgroepType.TrajectNaarWerk:
                    text = Resources.Resources.LA193;
                    _samenvattingSubtitle = Resources.Resources.LA200;
                    break;
            }

            return text;
        }

        /// <summary>
        /// Checks the year against the configured start and end years, both inclusive. While
        /// PreMacPeriodActive is on, the end year is one higher. Example: with start 2022 and end
        /// 2024, the year 2025 is accepted only while that setting is on.
        /// </summary>
        private bool IsValidYear(DateTime ingangsdatum)
        {
            return GlobalAppSettings.Settings.PreMacPeriodActive
                       ? ingangsdatum.Year >= GlobalAppSettings.Settings.ParametersVoorApp.SelranexStartYear &&
                         ingangsdatum.Year <= GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear + 1
                       : ingangsdatum.Year >= GlobalAppSettings.Settings.ParametersVoorApp.SelranexStartYear &&
                         ingangsdatum.Year <= GlobalAppSettings.Settings.ParametersVoorApp.SelranexEndYear;
        }
    }
}
