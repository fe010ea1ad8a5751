/*
 * A ViewCell that builds its own layout in code: two labels in a horizontal stack, each bound to
 * the cell's properties with source: this. The left label expands and pushes the right one to the
 * far edge. A tap anywhere on the cell runs Command with a null parameter, once CanExecute(null)
 * agrees.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Controls
{
    /// <summary>
    /// A table cell with a name on the left and a value on the right; a tap runs Command.
    /// </summary>
    public class SettingCell : ViewCell
    {
        public static readonly BindableProperty LeftTxtProperty = BindableProperty.Create(nameof(LeftTxt), typeof(string), typeof(SettingCell));
        public static readonly BindableProperty RightTxtProperty = BindableProperty.Create(nameof(RightTxt), typeof(string), typeof(SettingCell));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SettingCell));

        public string LeftTxt { get => (string)GetValue(LeftTxtProperty); set => SetValue(LeftTxtProperty, value); }
        public string RightTxt { get => (string)GetValue(RightTxtProperty); set => SetValue(RightTxtProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public SettingCell()
        {
            var left = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            left.SetBinding(Label.TextProperty, new Binding(nameof(LeftTxt), source: this));
            var right = new Label { VerticalOptions = LayoutOptions.Center };
            right.SetBinding(Label.TextProperty, new Binding(nameof(RightTxt), source: this));
            View = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(12, 0), Children = { left, right } };
            Tapped += (sender, e) =>
            {
                // A null Command makes a tap do nothing. CanExecute gets the same null that
                // Execute would, so a command that needs a parameter can refuse the tap.
                if (Command != null && Command.CanExecute(null))
                    Command.Execute(null);
            };
        }
    }
}
