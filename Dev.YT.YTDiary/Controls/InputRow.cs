/*
 * Builds a horizontal row in code from a label, an entry and a button. Each child binds to this
 * view's own bindable properties with source: this, so the row's properties are all that a page
 * sets or binds. Text flows both ways between the entry and the row, so a page's binding on Text
 * sees what is typed. Every other property flows only from the row to its children.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Controls
{
    /// <summary>
    /// A form row: a tip label, an entry and an optional button (such as sending a code).
    /// </summary>
    public class InputRow : ContentView
    {
        public static readonly BindableProperty TipProperty = BindableProperty.Create(nameof(Tip), typeof(string), typeof(InputRow));
        /// <summary>
        /// TwoWay by default, so a page binding on Text gets typed text back without naming a mode.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputRow), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(InputRow));
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(InputRow), false);
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(InputRow), false);
        /// <summary>
        /// With int.MaxValue as the default, entries stay unlimited until a page sets a length;
        /// this matches the default of InputView.MaxLength.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(InputRow), int.MaxValue);
        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(InputRow));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(InputRow));
        /// <summary>
        /// Defaults to true, so a row without ButtonText still shows an empty button unless a page
        /// sets this to false.
        /// </summary>
        public static readonly BindableProperty IsButtonVisableProperty = BindableProperty.Create(nameof(IsButtonVisable), typeof(bool), typeof(InputRow), true);

        public string Tip { get => (string)GetValue(TipProperty); set => SetValue(TipProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public string ButtonText { get => (string)GetValue(ButtonTextProperty); set => SetValue(ButtonTextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public bool IsButtonVisable { get => (bool)GetValue(IsButtonVisableProperty); set => SetValue(IsButtonVisableProperty, value); }

        public InputRow()
        {
            // The fixed 60-unit width makes entries start at the same place in stacked rows,
            // whatever the length of each tip.
            var tip = new Label { VerticalOptions = LayoutOptions.Center, WidthRequest = 60 };
            // Because the source is given, these bindings ignore the row's BindingContext, so the
            // children keep reading the row's properties whatever context a page sets.
            tip.SetBinding(Label.TextProperty, new Binding(nameof(Tip), source: this));
            var entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
            // TwoWay makes each keystroke set the row's Text, which then reaches any page binding
            // on Text.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
            entry.SetBinding(InputView.IsReadOnlyProperty, new Binding(nameof(IsReadOnly), source: this));
            entry.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this));
            var button = new Button();
            button.SetBinding(Button.TextProperty, new Binding(nameof(ButtonText), source: this));
            button.SetBinding(Button.CommandProperty, new Binding(nameof(Command), source: this));
            // IsVisibleProperty here is the inherited VisualElement property, applied to the
            // button only.
            button.SetBinding(IsVisibleProperty, new Binding(nameof(IsButtonVisable), source: this));
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(12, 0), Children = { tip, entry, button } };
        }
    }
}
