// Stand-ins for the Stormlion.ImageCropper and Plugin.ImageEdit packages, which no registry serves;
// both hand the image work on to SkiaSharp. The photo library is the setting DIARY_PICKED_IMAGE (a file).
using SkiaSharp;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Stormlion.ImageCropper
{
    public class ImageCropper
    {
        public enum CropShapeType
        {
            Rectangle,
            Oval
        }

        public int AspectRatioX { get; set; }
        public int AspectRatioY { get; set; }
        public CropShapeType CropShape { get; set; }
        public string PageTitle { get; set; }
        public string PhotoLibraryTitle { get; set; }
        public string TakePhotoTitle { get; set; }
        public string SelectSourceTitle { get; set; }
        public Action<string> Success { get; set; }
        public Action Faiure { get; set; }

        /// <summary>Crops the picked image to the aspect ratio, around its centre, into a cache file.</summary>
        public void Show(Xamarin.Forms.Page page)
        {
            // The page, the titles and CropShape are unused here, and no camera choice or crop
            // page is ever shown, as ImageCropper does show one.
            var picked = Environment.GetEnvironmentVariable("DIARY_PICKED_IMAGE");
            using var bitmap = string.IsNullOrEmpty(picked) || !File.Exists(picked) ? null : SKBitmap.Decode(picked);
            if (bitmap == null)
            {
                Faiure?.Invoke();
                return;
            }
            int width = bitmap.Width, height = bitmap.Height;
            if (AspectRatioX > 0 && AspectRatioY > 0)
            {
                width = Math.Min(bitmap.Width, bitmap.Height * AspectRatioX / AspectRatioY);
                height = width * AspectRatioY / AspectRatioX;
            }
            using var cropped = new SKBitmap();
            var left = (bitmap.Width - width) / 2;
            var top = (bitmap.Height - height) / 2;
            bitmap.ExtractSubset(cropped, new SKRectI(left, top, left + width, top + height));
            var file = Path.Combine(Path.GetTempPath(), "cropped-" + Guid.NewGuid().ToString("N") + ".png");
            using (var data = SKImage.FromBitmap(cropped).Encode(SKEncodedImageFormat.Png, 100))
                File.WriteAllBytes(file, data.ToArray());
            Success?.Invoke(file);
        }
    }
}

namespace Plugin.ImageEdit
{
    public class EditableImage : IDisposable
    {
        SKBitmap _bitmap;

        public EditableImage(SKBitmap bitmap) => _bitmap = bitmap;

        public int Width => _bitmap.Width;
        public int Height => _bitmap.Height;

        public EditableImage Resize(int width, int height)
        {
            var resized = _bitmap.Resize(new SKImageInfo(width, height), new SKSamplingOptions(SKFilterMode.Linear));
            _bitmap.Dispose();
            _bitmap = resized;
            return this;
        }

        public byte[] ToJpeg(int quality)
        {
            using var image = SKImage.FromBitmap(_bitmap);
            using var data = image.Encode(SKEncodedImageFormat.Jpeg, quality);
            return data.ToArray();
        }

        public void Dispose() => _bitmap.Dispose();
    }

    public class CrossImageEdit
    {
        public static CrossImageEdit Current { get; } = new CrossImageEdit();

        public Task<EditableImage> CreateImageAsync(byte[] imageArray) => Task.FromResult(new EditableImage(SKBitmap.Decode(imageArray)));
    }
}
