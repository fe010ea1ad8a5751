/*
 * Compiled XAML resource dictionary whose constructor fills it from the matching XAML markup.
 */
namespace Dev.YT.YTDiary.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThemeColor : ResourceDictionary
    {
        
        public ThemeColor()
        {
            InitializeComponent();
        }
    }
}
