/*
 * Code-behind for a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiaryTemplateDict : ResourceDictionary
    {
        public DiaryTemplateDict()
        {
            // Fills the dictionary with the resources declared in its XAML markup.
            InitializeComponent();
        }
    }
}
