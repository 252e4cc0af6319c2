// Stand-in for the imaging toolkit the codec plugs into (namespaces Atalasoft.Imaging and
// Atalasoft.Imaging.ImageProcessing), which is not to be had: only the members the codec, its
// example and its tests call. Images hold real pixels in unmanaged memory.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Atalasoft.Imaging
{
    /// <summary>Each value is the format's bits per pixel.</summary>
    public enum PixelFormat
    {
        Pixel1bppIndexed = 1,
        Pixel4bppIndexed = 4,
        Pixel8bppIndexed = 8,
        Pixel24bppBgr = 24,
        Pixel32bppBgr = 32
    }

    public enum ResolutionUnit
    {
        Inch
    }

    public struct Dpi
    {
        public Dpi(double x, double y, ResolutionUnit units)
        {
            X = x;
            Y = y;
            Units = units;
        }

        public double X { get; }
        public double Y { get; }
        public ResolutionUnit Units { get; }
    }

    public delegate void ProgressEventHandler(object sender, ProgressChangedEventArgs e);

    public class ImageException : Exception
    {
        public ImageException(string message) : base(message)
        {
        }
    }

    public class IncompatiblePixelFormatException : ImageException
    {
        public IncompatiblePixelFormatException() : base("The pixel format is not supported.")
        {
        }
    }

    /// <summary>Rows of pixels, each RowStride bytes long, in unmanaged memory at ImageData.</summary>
    public class IxvedexImage : IDisposable
    {
        public IxvedexImage(int width, int height, PixelFormat pixelFormat)
        {
            Width = width;
            Height = height;
            PixelFormat = pixelFormat;
            RowStride = (width * (int)pixelFormat + 31) / 32 * 4;
            ImageData = Marshal.AllocHGlobal(RowStride * height);
            for (int offset = 0; offset < RowStride * height; offset++)
                Marshal.WriteByte(ImageData, offset, 0);
        }

        public int Width { get; }
        public int Height { get; }
        public PixelFormat PixelFormat { get; }
        public int RowStride { get; }
        public IntPtr ImageData { get; private set; }

        public void Dispose()
        {
            Marshal.FreeHGlobal(ImageData);
            ImageData = IntPtr.Zero;
        }
    }

    public class AtalaImage : IxvedexImage
    {
        public AtalaImage(int width, int height, PixelFormat pixelFormat) : base(width, height, pixelFormat)
        {
        }

        public Dpi Resolution { get; set; }

        /// <summary>A copy of the pixels; indexed formats get a grey palette.</summary>
        public unsafe Bitmap ToBitmap()
        {
            System.Drawing.Imaging.PixelFormat format =
                PixelFormat == PixelFormat.Pixel1bppIndexed ? System.Drawing.Imaging.PixelFormat.Format1bppIndexed :
                PixelFormat == PixelFormat.Pixel4bppIndexed ? System.Drawing.Imaging.PixelFormat.Format4bppIndexed :
                PixelFormat == PixelFormat.Pixel8bppIndexed ? System.Drawing.Imaging.PixelFormat.Format8bppIndexed :
                PixelFormat == PixelFormat.Pixel24bppBgr ? System.Drawing.Imaging.PixelFormat.Format24bppRgb :
                System.Drawing.Imaging.PixelFormat.Format32bppRgb;
            Bitmap bitmap = new Bitmap(Width, Height, format);
            if ((int)PixelFormat <= 8)
            {
                ColorPalette palette = bitmap.Palette;
                for (int i = 0; i < palette.Entries.Length; i++)
                {
                    int grey = i * 255 / (palette.Entries.Length - 1);
                    palette.Entries[i] = Color.FromArgb(grey, grey, grey);
                }
                bitmap.Palette = palette;
            }
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, format);
            for (int y = 0; y < Height; y++)
                Buffer.MemoryCopy((byte*)ImageData + y * RowStride, (byte*)data.Scan0 + y * data.Stride, data.Stride, Math.Min(RowStride, data.Stride));
            bitmap.UnlockBits(data);
            if (Resolution.X > 0)
                bitmap.SetResolution((float)Resolution.X, (float)Resolution.Y);
            return bitmap;
        }
    }

    public class ImageInfo
    {
        public Size Size { get; protected set; }
        public Dpi Resolution { get; protected set; }
        public int FrameCount { get; protected set; }
        public PixelFormat PixelFormat { get; protected set; }
    }

    public abstract class MultiFramedImageDecoder : IDisposable
    {
        public abstract AtalaImage Read(Stream stream, ProgressEventHandler progress);
        public abstract AtalaImage Read(Stream stream, int frameIndex, ProgressEventHandler progress);
        public abstract ImageInfo GetImageInfo(Stream stream);
        public abstract ImageInfo GetImageInfo(Stream stream, int frameIndex);
        public abstract void Dispose();
    }
}

namespace Atalasoft.Imaging.ImageProcessing
{
    public class ImageResults
    {
        public ImageResults(AtalaImage image, bool isImageSourceImage)
        {
            Image = image;
            IsImageSourceImage = isImageSourceImage;
        }

        public AtalaImage Image { get; }
        public bool IsImageSourceImage { get; }
    }

    public abstract class ImageCommand
    {
        public abstract ImageResults Apply(AtalaImage image);
    }

    /// <summary>Copies the part of the image inside the rectangle into a new image.</summary>
    public class CropCommand : ImageCommand
    {
        private readonly Rectangle _rectangle;

        public CropCommand(Rectangle rectangle)
        {
            _rectangle = rectangle;
        }

        public override unsafe ImageResults Apply(AtalaImage image)
        {
            if ((int)image.PixelFormat < 8)
                throw new IncompatiblePixelFormatException();
            Rectangle area = Rectangle.Intersect(_rectangle, new Rectangle(0, 0, image.Width, image.Height));
            if (area.IsEmpty)
                throw new ImageException("The crop rectangle lies outside the image.");
            AtalaImage result = new AtalaImage(area.Width, area.Height, image.PixelFormat);
            result.Resolution = image.Resolution;
            int bytesPerPixel = (int)image.PixelFormat / 8;
            for (int y = 0; y < area.Height; y++)
                Buffer.MemoryCopy((byte*)image.ImageData + (area.Y + y) * image.RowStride + area.X * bytesPerPixel,
                    (byte*)result.ImageData + y * result.RowStride, result.RowStride, area.Width * bytesPerPixel);
            return new ImageResults(result, false);
        }
    }
}
