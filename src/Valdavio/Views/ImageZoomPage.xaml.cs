/*
 * Displays an image fetched from a URL in a static property, with a button that navigates back one
 * Shell level.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Plugin.InAppBilling;

namespace Valdavio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageZoomPage : ContentPage
	{
		public static string Image { get; set; }

		public ImageZoomPage()
		{
			InitializeComponent();
			// Set Image before creating the page, because null or malformed text makes new Uri
			// throw.
			ImageToZoom.Source = new UriImageSource { Uri = new Uri(Image) };
		}

		private async void Button_Clicked(object sender, EventArgs e)
		{
			await Shell.Current.GoToAsync("..");
		}
	}
}
