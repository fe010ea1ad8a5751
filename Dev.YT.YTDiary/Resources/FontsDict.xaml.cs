/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontsDict : ResourceDictionary
    {
        public FontsDict()
        {
            // Loads the XAML-declared resources into this dictionary.
            InitializeComponent();
        }
    }
}
