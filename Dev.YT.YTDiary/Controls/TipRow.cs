/*
 * Builds a tappable row in code from three labels, tip, text and arrow, each bound to the row's
 * own properties with source: this. A tap gesture on the whole ContentView carries Command, so a
 * tap anywhere in the row runs it, not only a tap on a label. The arrow shows only while ShowArrow
 * is true, and it is false by default.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Controls
{
    /// <summary>
    /// A tappable row: a tip on the left, a text on the right and an optional arrow; a tap runs Command.
    /// </summary>
    public class TipRow : ContentView
    {
        public static readonly BindableProperty TipProperty = BindableProperty.Create(nameof(Tip), typeof(string), typeof(TipRow));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TipRow));
        /// <summary>
        /// Color.Default leaves the tip in the platform's usual text colour until a page sets
        /// another.
        /// </summary>
        public static readonly BindableProperty LeftTextColorProperty = BindableProperty.Create(nameof(LeftTextColor), typeof(Color), typeof(TipRow), Color.Default);
        public static readonly BindableProperty ShowArrowProperty = BindableProperty.Create(nameof(ShowArrow), typeof(bool), typeof(TipRow), false);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TipRow));

        public string Tip { get => (string)GetValue(TipProperty); set => SetValue(TipProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color LeftTextColor { get => (Color)GetValue(LeftTextColorProperty); set => SetValue(LeftTextColorProperty, value); }
        public bool ShowArrow { get => (bool)GetValue(ShowArrowProperty); set => SetValue(ShowArrowProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public TipRow()
        {
            // StartAndExpand takes the spare width, pushing the text and the arrow to the right
            // edge.
            var tip = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            tip.SetBinding(Label.TextProperty, new Binding(nameof(Tip), source: this));
            tip.SetBinding(Label.TextColorProperty, new Binding(nameof(LeftTextColor), source: this));
            var text = new Label { VerticalOptions = LayoutOptions.Center };
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            var arrow = new Label { Text = ">", VerticalOptions = LayoutOptions.Center };
            arrow.SetBinding(IsVisibleProperty, new Binding(nameof(ShowArrow), source: this));
            var tap = new TapGestureRecognizer();
            // The recognizer runs the bound Command with its null CommandParameter; while Command
            // is null, a tap does nothing.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
            // HeightRequest 48 gives every row the same height, whatever its text.
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(12, 0), HeightRequest = 48, Children = { tip, text, arrow } };
        }
    }
}
