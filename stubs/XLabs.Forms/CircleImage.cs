// Stand-in for the XLabs.Forms package, which no registry serves: a plain Image; the circle is
// drawn by the platform's renderer, which is not rebuilt here.
namespace XLabs.Forms.Controls
{
    public class CircleImage : Xamarin.Forms.Image
    {
    }
}
