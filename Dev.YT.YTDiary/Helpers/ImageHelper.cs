/*
 * Shrinks an image to 132×132 and encodes it as JPEG, halving the quality each time (100, 50, 25,
 * 12, 6, 3, 1) until the result is at most 10 KB. It returns null if no quality fits.
 */
using Plugin.ImageEdit;
using System.Threading.Tasks;

namespace Dev.YT.YTDiary.Helpers
{
    class ImageHelper
    {
        public async static Task<byte[]> GetHeadImage(byte[] imageByteArray)
        {
            var editableImage = await CrossImageEdit.Current.CreateImageAsync(imageByteArray);
            editableImage.Resize(132, 132);
            int quality = 100;
            do
            {
                byte[] buffer = editableImage.ToJpeg(quality);
                quality = quality / 2;
                if (buffer.Length <= 10*1024) return buffer;
            } while (quality >= 1);

            return null;
        }
    }
}
