/*
 * A Xamarin.Forms page built entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class VipPage : ContentPage
  {
    public VipPage()
    {
      // Creates the XAML-declared controls; code touching them must follow.
      InitializeComponent();
    }
  }

}
