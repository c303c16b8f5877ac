/*
 * A base view model adding two commands: one opens a URL string in the browser, the other
 * navigates the Shell to a route string.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Forms;

namespace Valdavio.ViewModels
{
    public class ViewModelBase : BaseViewModel
    {
        public AsyncCommand<string> OpenBrowserCommand { get; } = new AsyncCommand<string>(async (s) => await Xamarin.Essentials.Browser.OpenAsync(s));

        public AsyncCommand<string> NavigateCommand { get; } = new AsyncCommand<string>(async (route) => await Shell.Current.GoToAsync(route));
    }
}
