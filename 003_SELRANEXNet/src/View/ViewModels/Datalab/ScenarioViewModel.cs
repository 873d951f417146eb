/*
 * Lists the scenarios of one Datalab data set. Choosing a scenario stores the data set, the
 * scenario and an identifier taken from the scenario's name in the global settings, sets
 * EnrollmentStatus to 1 and reloads the business layer. When the preset is on, the preset scenario
 * is chosen as soon as the page appears.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services.Backend.ApiModel.Datalab;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Datalab
{
	public class ScenarioViewModel : AbstractViewModel
	{
		private readonly DataSet _dataset;

		public ScenarioViewModel(DataSet dataset) : base(null)
		{
			_dataset = dataset;
			Scenarios = dataset.Scenarios;
		}

		private List<string> scenarios;

		public List<string> Scenarios
		{
			get { return scenarios; }
			set
			{
				if (Equals(scenarios, value))
				{
					return;
				}

				scenarios = value;
				OnPropertyChanged(nameof(Scenarios));
			}
		}

		private string selectedScenario;

		public string SelectedScenario
		{
			get { return selectedScenario; }
			set
			{
				if (string.Equals(selectedScenario, value, StringComparison.Ordinal))
				{
					return;
				}

				selectedScenario = value;
				OnPropertyChanged(nameof(SelectedScenario));
			}
		}

		public ICommand SelectionChangedCommand
		{
			get
			{
				return new Command(async obj =>
				{
					// Takes the first run of nine digits in the name; for example, "Case 123456789
					// A" gives "123456789". A name with no such run makes CurrentBSN empty, and a
					// null SelectedScenario makes Regex.Match throw.
					GlobalAppSettings.Settings.CurrentBSN = Regex.Match(SelectedScenario, @"\d{9}").Value;
					GlobalAppSettings.Settings.DataSet = _dataset.Name;
					GlobalAppSettings.Settings.Scenario = SelectedScenario;
					Preferences.Set("EnrollmentStatus", 1);
					await ((App)Application.Current).BusinessLayer.LoadAsync();
				});
			}
		}

		public override void OnAppearing()
		{
			base.OnAppearing();

			if (GlobalAppSettings.Settings.IsDatalabPresetEnabled)
				MainThread.BeginInvokeOnMainThread(() =>
				{
					SelectedScenario = GlobalAppSettings.Settings.DatalabPresetSelectedScenario;
					SelectionChangedCommand.Execute(null);
				});
		}
	}
}
