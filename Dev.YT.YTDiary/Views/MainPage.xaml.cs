using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : FlyoutPage
    {
        public MainPage()
        {
            InitializeComponent();
            BindingContext = App.Locator.MainPage;
            // The diary list and the menu now exist, so their "LoginSuccess" handlers hear the log-in.
            App.Locator.MainPage.InitMainPage();
        }
    }
}
