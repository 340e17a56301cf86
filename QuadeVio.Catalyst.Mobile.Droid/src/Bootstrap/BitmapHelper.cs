using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace QuadeVio.Catalyst.Mobile.Droid.Bootstrap
{
    /// <summary>Decodes pictures no larger than needed: backgrounds from the resources, images sent as base64.</summary>
    public static class BitmapHelper
    {
        public static Drawable GetDrawable(Resources resources, int resourceId, int width, int height)
        {
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeResource(resources, resourceId, options);
            options.InSampleSize = SampleSize(options.OutWidth, options.OutHeight, width, height);
            options.InJustDecodeBounds = false;
            var bitmap = BitmapFactory.DecodeResource(resources, resourceId, options);
            return bitmap == null ? null : new BitmapDrawable(resources, bitmap);
        }

        public static Bitmap GetImageFromBytes(byte[] bytes) =>
            bytes == null || bytes.Length == 0 ? null : BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);

        /// <summary>The largest power of two that keeps the picture at least as large as the requested size.</summary>
        static int SampleSize(int actualWidth, int actualHeight, int width, int height)
        {
            var sampleSize = 1;
            while (width > 0 && height > 0 && actualWidth / (sampleSize * 2) >= width && actualHeight / (sampleSize * 2) >= height)
            {
                sampleSize *= 2;
            }
            return sampleSize;
        }
    }
}
