/*
 * Binds the page to itself so its XAML can reach the map address and a command that opens a given
 * address in the system browser; the address is set and announced on every appearance.
 */
using MvvmHelpers.Commands;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdavio.Views
{
    public partial class GroomingMapPage : ContentPage
    {
        public string Map { get; set; }

        public AsyncCommand<string> OpenBrowserCommand { get; } = new AsyncCommand<string>(async (s) => await Xamarin.Essentials.Browser.OpenAsync(s));

        public GroomingMapPage()
        {
            InitializeComponent();

            this.BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Map = "https://nordic-pulse.com/ski-areas/US/OR/Valdavio-Sno-Park/map?embed=true&header=false&footer=false";
            // Map is a plain auto-property, so bindings only see the new address because of this
            // manual notification after assignment.
            OnPropertyChanged("Map");
        }
    }
}
