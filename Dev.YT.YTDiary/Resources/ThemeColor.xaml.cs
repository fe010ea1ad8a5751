namespace Dev.YT.YTDiary.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ThemeColor : global::Xamarin.Forms.ResourceDictionary
    {
        
        public ThemeColor()
        {
            // Other dictionaries look these keys up by name, so renaming any key breaks those
            // lookups.
            this.InitializeComponent();
        }
    }
}
