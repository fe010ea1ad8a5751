/*
 * Xamarin.Forms page bound to the locator's EditEmail object, which records itself as
 * App.CurrentPage whenever it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;




namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditEmail : ContentPage
    {
        public EditEmail()
        {
            InitializeComponent();
            this.BindingContext = App.Locator.EditEmail;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on each appearance rather than once in the constructor, so App.CurrentPage
            // points here again after navigating back.
            App.CurrentPage = this;
        }
    }
}
