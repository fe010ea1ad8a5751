/*
 * An Editor subclass that adds two bindable settings: curved corners, on by default, and a border
 * width of zero. This class draws neither, and the editor's text handling is unchanged.
 */
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Controls
{
    /// <summary>
    /// An Editor whose corners and border the platform's renderer draws.
    /// </summary>
    public class TextEditor : Editor
    {
        public static readonly BindableProperty IsCurvedCornersEnabledProperty = BindableProperty.Create(nameof(IsCurvedCornersEnabled), typeof(bool), typeof(TextEditor), true);
        /// <summary>
        /// The default is the int 0, which matches the declared int type.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(TextEditor), 0);

        public bool IsCurvedCornersEnabled { get => (bool)GetValue(IsCurvedCornersEnabledProperty); set => SetValue(IsCurvedCornersEnabledProperty, value); }
        public int BorderWidth { get => (int)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
    }
}
