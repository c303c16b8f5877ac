/*
 * Defines a Xamarin.Forms page with no behaviour beyond loading its XAML.
 */
using Xamarin.Forms;

namespace Valdavio.Views
{
    public partial class InteractiveMapsPage : ContentPage
    {
        public InteractiveMapsPage()
        {
            // Builds the page's controls from its XAML markup.
            InitializeComponent();
        }
    }
}
