namespace Dev.YT.YTDiary.Resources.ControlsStyle
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Button : global::Xamarin.Forms.ResourceDictionary
    {
        
        public Button()
        {
            // PrimaryButton looks up ThemeColor here, so ThemeColor must be reachable before this
            // dictionary loads.
            this.InitializeComponent();
        }
    }
}
