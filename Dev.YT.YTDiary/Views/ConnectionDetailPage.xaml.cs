/*
 * Binds to the shared connection-detail view model, loads it for the given ID, and marks itself as
 * the app's current page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionDetailPage : ContentPage
    {
        public ConnectionDetailPage(int anotherID)
        {
            InitializeComponent();
            BindingContext = App.Locator.ConnectionDetail;
            App.Locator.ConnectionDetail.Load(anotherID);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set on every appearance, so returning to this page makes it current again.
            App.CurrentPage = this;
        }
    }

}
