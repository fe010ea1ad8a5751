/*
 * Code-behind for a XAML resource dictionary; its constructor loads the compiled XAML through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Resources.ControlsStyle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlsStyle : ResourceDictionary
    {
		public ControlsStyle()
        {
			InitializeComponent();
		}
    }
}
