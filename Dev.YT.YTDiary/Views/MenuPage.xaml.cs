using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public MenuPage()
        {
            InitializeComponent();
            // The side menu shows the logged-in user and opens the account, sharing and about pages.
            BindingContext = App.Locator.MenuPage;
        }
    }
}
