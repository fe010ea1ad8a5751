/*
 * Xamarin.Forms page that binds its XAML to the Diaries view model from App.Locator and sets
 * itself as App.CurrentPage whenever it appears.
 */
using Dev.YT.YTDiary.Converters;
using Dev.YT.YTDiary.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiariesPage : ContentPage
    {
        public DiariesPage()
        {
            InitializeComponent();

            BindingContext = App.Locator.Diaries;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not only at construction, so App.CurrentPage points back
            // here after returning from another page.
            App.CurrentPage = this;
        }
    }
}
