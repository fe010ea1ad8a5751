/*
 * Shows a modal page whose sign-up mode comes from the constructor and is stored on
 * App.Locator.Signup, which then becomes the binding context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dev.YT.YTDiary.Controls;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignupPage : ContentPage
    {
        public SignupPage(bool isSignUp)
        {
            InitializeComponent();

            // The flag is set before binding, so the first binding pass reads the chosen mode.
            App.Locator.Signup.IsSignup = isSignUp;
            BindingContext = App.Locator.Signup;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to this page resets App.CurrentPage.
            App.CurrentPage = this;
        }

        private void Back_Click(object sender, EventArgs e)
        {
            // Closes the top modal page.
            Navigation.PopModalAsync();
        }
    }
}
