/*
 * Holds two bindable settings: a corner radius that defaults to zero and a clip switch that
 * defaults to off. The class itself draws and clips nothing with them.
 */
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Controls
{
    /// <summary>
    /// A container with rounded corners that can clip its content to them.
    /// </summary>
    public class Border : ContentView
    {
        /// <summary>
        /// The default stays 0.0 and not 0, because a default that is not of type double is
        /// rejected for a double property.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(Border), 0.0);
        public static readonly BindableProperty IsClippedToBorderProperty = BindableProperty.Create(nameof(IsClippedToBorder), typeof(bool), typeof(Border), false);

        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool IsClippedToBorder { get => (bool)GetValue(IsClippedToBorderProperty); set => SetValue(IsClippedToBorderProperty, value); }
    }
}
