/*
 * Xamarin.Forms page whose XAML bindings resolve against the object from App.Locator.EditPassword,
 * and which records itself in App.CurrentPage whenever it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPassword : ContentPage
    {
        public EditPassword()
        {
            InitializeComponent();

            BindingContext = App.Locator.EditPassword;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Set on every appearance, not once in the constructor, so returning to this page
            // restores it as current.
            App.CurrentPage = this;
        }
    }
}
