// Stand-in for Android.Graphics (Bitmap holding its pixels, BitmapFactory reading drawables' sizes,
// Color) and Android.Graphics.Drawables, plus ZXing's Android BarcodeWriter, which hands the encoding
// on to ZXing.Net and renders the matrix into a Bitmap.
namespace Android.Graphics
{
    using System;
    using System.IO;
    using Android.App;
    using Android.Content.Res;

    /// <summary>An ARGB bitmap; resource bitmaps also keep their drawable's name.</summary>
    public class Bitmap : Java.Lang.Object
    {
        private int[] _pixels;

        private Bitmap(int width, int height, string name)
        {
            Width = width;
            Height = height;
            Name = name;
        }

        public int Width { get; }
        public int Height { get; }
        internal string Name { get; }
        private int[] Pixels => _pixels ?? (_pixels = new int[Width * Height]);
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, null);
        internal static Bitmap FromResource(int width, int height, string name) => new Bitmap(width, height, name);
        /// <summary>
        /// Android throws when a pixel is set on an immutable bitmap, such as a decoded resource;
        /// this stub writes to any bitmap.
        /// </summary>
        public void SetPixel(int x, int y, int color) => Pixels[y * Width + x] = color;

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (var row = 0; row < height; row++)
            {
                Array.Copy(Pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
            }
        }

        public override string ToString() => Name ?? ("bitmap " + Width + "x" + Height);

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }
    }

    /// <summary>Decodes drawables: the size comes from the PNG beside the app (1x1 when missing).</summary>
    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Resources res, int id) => DecodeResource(res, id, null);

        /// <summary>
        /// Unlike Android, this stub decodes no pixels: the size comes only from the width and
        /// height fields of the PNG header, stays 1x1 when the file is missing or not a PNG, and is
        /// not scaled for screen density.
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            var name = ResourceTable.Name("drawable", id) ?? id.ToString();
            int width = 1, height = 1;
            var path = ResourceTable.File("drawable", name, ".png");
            if (File.Exists(path))
            {
                var header = new byte[24];
                using (var stream = File.OpenRead(path))
                {
                    if (stream.Read(header, 0, 24) == 24 && header[1] == 'P' && header[2] == 'N' && header[3] == 'G')
                    {
                        width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
                        height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
                    }
                }
            }

            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds)
                {
                    return null;
                }

                // The stub divides by the raw sample size, so 3 turns 300 into 100, whereas
                // Android rounds the sample size down to a power of two.
                var sample = Math.Max(1, opts.InSampleSize);
                width = Math.Max(1, width / sample);
                height = Math.Max(1, height / sample);
            }

            return Bitmap.FromResource(width, height, name);
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }
    }

    /// <summary>An ARGB colour.</summary>
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static explicit operator int(Color color) => color._argb;
        public int ToArgb() => _argb;
        public override string ToString() => "#" + _argb.ToString("X8");
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal virtual string Describe() => "drawable";
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
        internal override string Describe() => Bitmap?.ToString();
    }
}

namespace ZXing
{
    using Android.Graphics;
    using ZXing.Rendering;

    /// <summary>ZXing's Android writer: ZXing.Net encodes, the matrix becomes a black-on-white Bitmap.</summary>
    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
        public BarcodeWriter()
        {
            Renderer = new BitmapRenderer();
        }
    }
}

namespace ZXing.Rendering
{
    using Android.Graphics;
    using ZXing.Common;

    /// <summary>Renders a bit matrix into an Android Bitmap.</summary>
    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var bitmap = Bitmap.CreateBitmap(matrix.Width, matrix.Height, Bitmap.Config.Argb8888);
            for (var y = 0; y < matrix.Height; y++)
            {
                for (var x = 0; x < matrix.Width; x++)
                {
                    bitmap.SetPixel(x, y, (int)(matrix[x, y] ? Color.Black : Color.White));
                }
            }

            return bitmap;
        }
    }
}
