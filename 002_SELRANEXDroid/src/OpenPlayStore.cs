/*
 * Opens the store listing through an explicit IOpenPlayStore implementation. It tries the store
 * app's market: link first and falls back to the web page.
 */
using SELRANEX.Net.DependencyServices;
using System;
using Xamarin.Forms;

namespace SELRANEX.Droid
{
	public class OpenPlayStore : IOpenPlayStore

	{
		void IOpenPlayStore.OpenPlayStore()
		{
			var context = global::Android.App.Application.Context;

			try
			{
				// StartActivity throws when nothing handles the market: scheme. NewTask is
				// required because the activity is started from the application context rather
				// than from an activity.
				context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView,
					global::Android.Net.Uri.Parse("market://details?id=com.example.storeapp" )).AddFlags(global::Android.Content.ActivityFlags.NewTask));
			}
			catch (Exception)
			{
				context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView,
					global::Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.example.storeapp&hl=nl#details-reviews")).AddFlags(global::Android.Content.ActivityFlags.NewTask));
			}

		}
	}
}
