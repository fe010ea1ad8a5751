/*
 * Runs the diary writing screen. The constructor gives the diary to the shared Write view model
 * from App.Locator and binds that view model. Appearing records the page as App.CurrentPage,
 * disappearing calls the view model's Back, and each text change asks the locator's Write view
 * model to redo its Markdown conversion.
 */
using Dev.Common.Android.Helpers;
using Dev.YT.YTDiary.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dev.YT.YTDiary.ViewModels.MetaData;

namespace Dev.YT.YTDiary.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WritePage : ContentPage
    {
        public WritePage(NotifyDiary notifyDiary)
        {
            // Any setup exception is logged under ".ctor" and not rethrown, so construction still
            // returns.
            try
            {
                InitializeComponent();
                var vm = App.Locator.Write;
                vm.SetDiary(notifyDiary);
                BindingContext = vm;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(ex, ".ctor");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.CurrentPage = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as WritePageViewModel).Back(this);
        }

        private void TextEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            App.Locator.Write.TransMarkdown();
        }
    }
}
