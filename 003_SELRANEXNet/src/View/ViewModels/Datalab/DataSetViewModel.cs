/*
 * Lists the Datalab data sets and opens the scenario page for the chosen one. Appearing, or
 * flipping the experimental switch, only sets IsRefreshing. RefreshCommand reloads the list from
 * DatalabService and clears IsRefreshing. When the Datalab preset is on, it then picks the preset
 * data set automatically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services.Backend.ApiModel.Datalab;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.View.Pages.Datalab;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Datalab
{
	public class DataSetViewModel : AbstractViewModel
	{
		private List<DataSet> dataSets;

		public List<DataSet> DataSets
		{
			get { return dataSets; }
			set
			{
				if (Equals(dataSets, value))
				{
					return;
				}

				dataSets = value;
				OnPropertyChanged(nameof(DataSets));
			}
		}

		private DataSet selectedDataSet;

		public DataSet SelectedDataSet
		{
			get { return selectedDataSet; }
			set
			{
				if (Equals(selectedDataSet, value))
				{
					return;
				}

				selectedDataSet = value;
				OnPropertyChanged(nameof(SelectionChangedCommand));
				OnPropertyChanged(nameof(SelectedDataSet));
			}
		}

		private bool isRefreshing;
		public bool IsRefreshing
		{
			get { return isRefreshing; }
			set
			{
				if (isRefreshing == value)
				{
					return;
				}
				isRefreshing = value;
				OnPropertyChanged(nameof(IsRefreshing));
			}
		}

		private bool isExperimental;
		public bool IsExperimental
		{
			get { return isExperimental; }
			set
			{
				if (isExperimental == value)
				{
					return;
				}
				isExperimental = value;
				OnPropertyChanged(nameof(ExperimentalSwitchCommand));
				OnPropertyChanged(nameof(IsExperimental));
			}
		}

		public ICommand SelectionChangedCommand
		{
			get
			{
				return new Command(obj =>
				{
					Navigation.PushAsync(new ScenarioPage(new ScenarioViewModel(SelectedDataSet)));
				});
			}
		}

		public ICommand ExperimentalSwitchCommand
		{
			get
			{
				return new Command(obj =>
				{
					// The switch value is copied to the shared DatalabService before a refresh is
					// requested.
					DatalabService.Instance.IsExperimental = IsExperimental;
					IsRefreshing = true;
				});
			}
		}

		public ICommand RefreshCommand
		{
			get
			{
				return new Command(async obj =>
				{
					// The list is emptied first, so the view shows no stale entries while the
					// service loads.
					DataSets = new List<DataSet>();
					await DatalabService.Instance.GetOrRefreshDataSets();
					DataSets = DatalabService.Instance.DataSets;
					IsRefreshing = false;
					// OpenPreset runs only after DataSets is filled, because it searches that list
					// by name.
					OpenPreset();
				});
			}
		}

		public override void OnAppearing()
		{
			base.OnAppearing();
			IsRefreshing = true;
		}

		void OpenPreset()
		{
			if (GlobalAppSettings.Settings.IsDatalabPresetEnabled)
				Task.Run(async () =>
				{
					// Waits half a second off the main thread and then returns to it, because
					// setting SelectedDataSet raises property changes for the view.
					await Task.Delay(500);
					MainThread.BeginInvokeOnMainThread(() =>
					{
						var selectedDataSetName = GlobalAppSettings.Settings.DatalabPresetDataset;
						// When no data set has the preset name, SelectedDataSet becomes null and
						// nothing is opened.
						SelectedDataSet = DataSets.FirstOrDefault(x => x.Name == selectedDataSetName);
						if (SelectedDataSet != null)
							SelectionChangedCommand.Execute(null);
					});
				});
		}

		public DataSetViewModel() : base(null)
		{
		}
	}
}
