/*
 * Binds the page to the shared login view model, optionally prefilling credentials, and on
 * appearing makes itself the main page and records itself as the current page.
 */
using ImageCircle.Forms.Plugin.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage(string account = null, string password = null)
        {
            InitializeComponent();
            var vm = App.Locator.Login;
            if (!string.IsNullOrEmpty(account))
            {
                vm.Account = account;
                // A password is only applied when an account was also supplied; a password passed
                // alone is ignored.
                if (!string.IsNullOrEmpty(password))
                    vm.Password = password;
            }
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Assigns MainPage only when it is not already this page.
            if (Application.Current.MainPage != this)
                Application.Current.MainPage = this;
            App.CurrentPage = this;
        }
    }
}
