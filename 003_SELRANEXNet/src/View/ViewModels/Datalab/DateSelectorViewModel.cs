/*
 * Lets the user pick the date that the Datalab session treats as now, stores it in DateTimeService
 * and moves on to the data set list. When the preset is enabled, the constructor schedules two
 * steps for half a second later: setting the preset date and moving on automatically.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services;
using SELRANEX.Net.View.Pages.Datalab;
using SELRANEX.Net.View.ViewModels.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELRANEX.Net.View.ViewModels.Datalab
{
	public class DateSelectorViewModel : AbstractViewModel
	{

		DateTime? selectedDate = DateTime.Now;

		public DateTime? SelectedDate
		{
			get { return selectedDate; }
			set
			{
				if (Nullable.Equals(selectedDate, value))
				{
					return;
				}

				selectedDate = value;
				OnPropertyChanged(nameof(NextCommand));
				OnPropertyChanged(nameof(SelectedDate));
			}
		}

		public DateSelectorViewModel() : base(null)
		{
			OpenPreset();
		}

		public ICommand NextCommand
		{
			get
			{
				return new Command(() =>
				{
					// A cleared picker falls back to the real current time.
					DateTimeService.Instance.Now = SelectedDate != null ? (DateTime)SelectedDate : DateTime.Now;
					Navigation.PushAsync(new DataSetPage());
				});
			}
		}

		public void OpenPreset()
		{
			if (GlobalAppSettings.Settings.IsDatalabPresetEnabled)
				Task.Run(async () =>
				{
					await Task.Delay(500);
					MainThread.BeginInvokeOnMainThread(() =>
					{
						SelectedDate = GlobalAppSettings.Settings.DatalabPresetDatetime;
						// Runs without user input, so with the preset on the flow moves past this
						// page by itself.
						NextCommand.Execute(null);
					});
				});
		}
	}
}
