/*
 * A Xamarin.Forms page that binds to App.Locator.DiariesConnection and records itself in
 * App.CurrentPage each time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DiariesConnection : ContentPage
	{
		public DiariesConnection()
		{
			InitializeComponent();

            BindingContext = App.Locator.DiariesConnection;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, not only at construction, so navigating back to this
            // page makes it current again.
            App.CurrentPage = this;
        }
    }
}
