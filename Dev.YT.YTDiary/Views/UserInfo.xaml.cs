/*
 * Xamarin.Forms page that binds to App.Locator.UserInfo and records itself as App.CurrentPage
 * whenever it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserInfo : ContentPage {

        public UserInfo() {
            InitializeComponent();
            this.BindingContext = App.Locator.UserInfo;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            // Set here rather than in the constructor, so navigating back to this page makes it
            // current again.
            App.CurrentPage = this;
        }
    }
}
