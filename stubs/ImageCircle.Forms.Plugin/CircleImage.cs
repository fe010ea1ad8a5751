// Stand-in for the ImageCircle.Forms.Plugin package, which no registry serves: a plain Image; the
// circle is drawn by the platform's renderer, which is not rebuilt here.
namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Xamarin.Forms.Image
    {
    }
}
