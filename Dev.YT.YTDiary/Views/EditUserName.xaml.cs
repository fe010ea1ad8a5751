
/*
 * Shows a XAML page bound to the shared locator's EditUserName object, and records itself as
 * App.CurrentPage whenever it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditUserName : ContentPage
    {
        public EditUserName()
        {
            InitializeComponent();

            BindingContext = App.Locator.EditUserName;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Set on every appearance, not only at construction, so returning to this page makes
            // it current again.
            App.CurrentPage = this;
        }
    }
}
