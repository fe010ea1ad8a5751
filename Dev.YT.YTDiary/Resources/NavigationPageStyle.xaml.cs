namespace Dev.YT.YTDiary.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class NavigationPageStyle : global::Xamarin.Forms.ResourceDictionary
    {
        
        public NavigationPageStyle()
        {
            // The bar style looks up ThemeColor here, so the ThemeColor dictionary must already be
            // reachable before this runs.
            this.InitializeComponent();
        }
    }
}
