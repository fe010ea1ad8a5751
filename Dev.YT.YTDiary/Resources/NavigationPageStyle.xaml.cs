/*
 * Code-behind for a build-time compiled XAML resource dictionary; constructing it loads the
 * entries its XAML declares.
 */
namespace Dev.YT.YTDiary.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationPageStyle : ResourceDictionary
    {
        
        public NavigationPageStyle()
        {
            InitializeComponent();
        }
    }
}
