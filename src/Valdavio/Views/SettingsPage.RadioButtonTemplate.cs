/*
 * Builds a radio button control template in code. It is a rounded Frame with theme-dependent
 * colors, holding a small circular indicator in its top-right corner and a ContentPresenter for
 * the button's own content. FindResource supplies the light and dark colors, checking the page's
 * resources first and then the application's. The three ellipses are registered by name in a
 * NameScope attached to the frame, so the Checked and Unchecked visual states can reach them
 * through Setter.TargetName and switch their opacity.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

using Plugin.InAppBilling;

using Valdavio.ViewModels;

namespace Valdavio.Views
{
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Page resources take precedence. A key the page lacks, or any key when the page has no
        /// resource dictionary, is read from the application's dictionary through its indexer.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private Frame LoadRadioButtonTemplate()
        {
            var frame = new Frame();
            var nameScope = new NameScope();
            // The setters below name their targets only by string, and those names are resolved in
            // the frame's name scope, so the scope must be attached here and each ellipse
            // registered under the exact name the setters use.
            NameScope.SetNameScope(frame, nameScope);

            var fillUncheck = new Ellipse { StyleId = "FillUncheck" };
            var fillCheck = new Ellipse { StyleId = "FillCheck" };
            var check = new Ellipse { StyleId = "Check" };
            ((INameScope)nameScope).RegisterName("FillUncheck", fillUncheck);
            ((INameScope)nameScope).RegisterName("FillCheck", fillCheck);
            ((INameScope)nameScope).RegisterName("Check", check);

            frame.Padding = new Thickness(0);
            frame.SetOnAppTheme(VisualElement.BackgroundColorProperty,
                FindResource("LightRadioButtonColor"), FindResource("DarkRadioButtonColor"));
            frame.SetOnAppTheme(Frame.BorderColorProperty,
                FindResource("LightRadioButtonColor"), FindResource("DarkRadioButtonColor"));
            frame.CornerRadius = 8f;
            // The drop shadow is enabled only when running on Android.
            frame.HasShadow = Device.RuntimePlatform == Device.Android;
            frame.HeightRequest = 80;
            frame.HorizontalOptions = LayoutOptions.Start;
            frame.VerticalOptions = LayoutOptions.Start;
            frame.WidthRequest = 80;

            // In the Checked state the border turns blue, the blue ring and inner dot appear, and
            // the dark ring is hidden. Unchecked reverses all three opacities, so exactly one ring
            // is visible in either state.
            var checkedState = new VisualState { Name = "Checked" };
            checkedState.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex("#025F98") });
            checkedState.Setters.Add(new Setter { TargetName = "Check", Property = VisualElement.OpacityProperty, Value = 1d });
            checkedState.Setters.Add(new Setter { TargetName = "FillCheck", Property = VisualElement.OpacityProperty, Value = 1d });
            checkedState.Setters.Add(new Setter { TargetName = "FillUncheck", Property = VisualElement.OpacityProperty, Value = 0d });

            var uncheckedState = new VisualState { Name = "Unchecked" };
            uncheckedState.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex("#F3F2F1") });
            uncheckedState.Setters.Add(new Setter { TargetName = "Check", Property = VisualElement.OpacityProperty, Value = 0d });
            uncheckedState.Setters.Add(new Setter { TargetName = "FillCheck", Property = VisualElement.OpacityProperty, Value = 0d });
            uncheckedState.Setters.Add(new Setter { TargetName = "FillUncheck", Property = VisualElement.OpacityProperty, Value = 1d });

            // RadioButton drives a group named CheckedStates with states Checked and Unchecked, so
            // these names must match for the states to apply.
            var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
            checkedStates.States.Add(checkedState);
            checkedStates.States.Add(uncheckedState);

            var groups = new VisualStateGroupList();
            groups.Add(checkedStates);
            VisualStateManager.SetVisualStateGroups(frame, groups);

            var content = new Grid
            {
                Margin = new Thickness(4),
                WidthRequest = 80
            };

            // This is a 20 by 20 box pinned to the top right of the content grid. All three
            // ellipses share its single cell and are centered, which places the 10-unit dot inside
            // the 18-unit rings.
            var indicator = new Grid
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 20
            };

            fillUncheck.Fill = new SolidColorBrush(Color.White);
            fillUncheck.HeightRequest = 18;
            fillUncheck.HorizontalOptions = LayoutOptions.Center;
            fillUncheck.Stroke = new SolidColorBrush(Color.FromHex("#2E2545"));
            fillUncheck.StrokeThickness = 2;
            fillUncheck.VerticalOptions = LayoutOptions.Center;
            fillUncheck.WidthRequest = 18;
            indicator.Children.Add(fillUncheck);

            fillCheck.Fill = new SolidColorBrush(Color.White);
            fillCheck.HeightRequest = 18;
            fillCheck.HorizontalOptions = LayoutOptions.Center;
            fillCheck.Stroke = new SolidColorBrush(Color.FromHex("#025F98"));
            fillCheck.StrokeThickness = 2;
            fillCheck.VerticalOptions = LayoutOptions.Center;
            fillCheck.WidthRequest = 18;
            indicator.Children.Add(fillCheck);

            check.BackgroundColor = Color.Transparent;
            check.Fill = new SolidColorBrush(Color.FromHex("#025F98"));
            check.HeightRequest = 10;
            check.HorizontalOptions = LayoutOptions.Center;
            check.Stroke = new SolidColorBrush(Color.FromHex("#025F98"));
            check.StrokeThickness = 0;
            check.VerticalOptions = LayoutOptions.Center;
            check.WidthRequest = 10;
            indicator.Children.Add(check);

            content.Children.Add(indicator);
            // The presenter shows the radio button's Content. It occupies the same single cell as
            // the indicator and, being added later, is drawn over it.
            content.Children.Add(new ContentPresenter());

            frame.Content = content;
            return frame;
        }
    }
}
