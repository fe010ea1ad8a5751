/*
 * Code-behind for a XAML resource dictionary; the constructor loads its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dev.YT.YTDiary.Resources
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConvertersDict : ResourceDictionary
	{
		public ConvertersDict()
		{
			InitializeComponent();
		}
	}
}
