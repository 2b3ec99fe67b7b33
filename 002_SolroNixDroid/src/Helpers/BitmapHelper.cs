namespace SolroNix.Droid.Helpers
{
    using Android.Content.Res;
    using Android.Graphics;

    /// <summary>
    /// Pixel conversion and decoding of large drawables at a reduced sample size.
    /// </summary>
    public static class BitmapHelper
    {
        public static int ConvertPixelsToDp(float pixelValue, float density)
        {
            return (int)(pixelValue / density);
        }

        /// <summary>
        /// Reads the bounds first, then decodes with the largest power-of-two sample size that
        /// keeps both sides at or above the requested size.
        /// </summary>
        public static Bitmap DecodeSampledBitmapFromResource(Resources res, int resId, int reqWidth, int reqHeight)
        {
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeResource(res, resId, options);

            var sampleSize = 1;
            while (options.OutHeight / (sampleSize * 2) >= reqHeight && options.OutWidth / (sampleSize * 2) >= reqWidth)
            {
                sampleSize *= 2;
            }

            options.InSampleSize = sampleSize;
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeResource(res, resId, options);
        }
    }
}
