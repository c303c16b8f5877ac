/*
 * Loads weather when the page first appears and, on later appearances, updates it only if the
 * metric setting changed.
 */
using System;

using Valdavio.ViewModels;
using Valdavio.Helpers;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdavio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WeatherPage : ContentPage
	{
		/// <summary>
		/// Unit setting captured when the page is constructed, compared on each appearance.
		/// </summary>
		bool wasMetric = Settings.UseMetric;

		public WeatherPage()
		{
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			var vm = BindingContext as WeatherViewModel;
			if (!vm.LoadedData && !vm.IsBusy)
				await vm.RefreshCommand.ExecuteAsync(false);
			else
			{
				// Reached when data is loaded or a refresh is running; the stored setting is
				// updated first so the next appearance compares against it.
				if (wasMetric != Settings.UseMetric)
				{
					wasMetric = Settings.UseMetric;
					vm.UpdateWeather2();
				}
			}
		}
	}
}
