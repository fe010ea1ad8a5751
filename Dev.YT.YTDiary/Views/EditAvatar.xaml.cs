/*
 * Xamarin.Forms page that takes its bindings from App.Locator's EditAvatar object and records
 * itself as App.CurrentPage each time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAvatar : ContentPage
    {
        public EditAvatar()
        {
            InitializeComponent();
            BindingContext = App.Locator.EditAvatar;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, not just at construction, so it is set again when the
            // user navigates back here.
            App.CurrentPage = this;
        }
    }
}
