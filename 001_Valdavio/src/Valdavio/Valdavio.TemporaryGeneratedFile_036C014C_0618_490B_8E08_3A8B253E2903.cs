namespace Valdavio.Views {
    
    
    /// <summary>
    /// TrailDescriptionsPage
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/TrailDescriptionsPage.xaml")]
    public partial class TrailDescriptionsPage : global::Xamarin.Forms.ContentPage {
        
        public TrailDescriptionsPage() {
            this.InitializeComponent();
        }
    }
}
