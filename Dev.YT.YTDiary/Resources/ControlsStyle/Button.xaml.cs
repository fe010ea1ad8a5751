/*
 * Backs a XAML resource dictionary, compiled at build time, whose constructor loads the entries
 * its markup declares.
 */
namespace Dev.YT.YTDiary.Resources.ControlsStyle
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Button : ResourceDictionary
    {
        
        public Button()
        {
            InitializeComponent();
        }
    }
}
