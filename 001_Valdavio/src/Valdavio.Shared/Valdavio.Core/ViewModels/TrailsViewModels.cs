using System;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace Valdavio.ViewModels
{
    public class TrailsViewModels : ViewModelBase
    {

        public AsyncCommand OpenMapsCommand { get; } = new AsyncCommand(async () =>
        {
            await Xamarin.Essentials.Map.OpenAsync(43.984949, -121.526921);
        });
    }
}
