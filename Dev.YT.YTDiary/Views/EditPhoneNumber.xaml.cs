/*
 * Builds a compiled-XAML page bound to a view model from the app's shared locator, and marks
 * itself as the app's current page when shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dev.YT.YTDiary.ViewModels;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPhoneNumber : ContentPage
    {
    	public EditPhoneNumber()
    	{
    		InitializeComponent();
            BindingContext = App.Locator.EditPhoneNumber;
    	}
         protected override void OnAppearing()
         {
             base.OnAppearing();
             // Runs each time the page appears, so navigating back here sets it as current again.
             App.CurrentPage = this;
         }
    }
}
