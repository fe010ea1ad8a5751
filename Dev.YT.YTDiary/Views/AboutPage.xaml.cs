/*
 * Binds the about page to the locator's About view model, records it as the app's current page on
 * each appearance, and opens a web listing from a button.
 */
using Dev.YT.YTDiary.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : Xamarin.Forms.ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            BindingContext = App.Locator.About;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set on every appearance, so navigating back here restores App.CurrentPage.
            App.CurrentPage = this;
        }

        private async void NewVersionBtn_Clicked(object sender, EventArgs e)
        {
            await Browser.OpenAsync("http://app.mi.com/details?id=com.example.ytdiary");
        }
    }
}
