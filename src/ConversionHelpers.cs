/*
 * Converts enum values to display text, bools to and from 0/1 integers, byte arrays to text, and
 * bitmaps to tightly packed 24-bit pixel buffers. On the bitmap path, GetBitmapBytes clones the
 * caller's bitmap with CloneBitmap, redraws that copy as 24bpp through ConvertTo24Bpp (which
 * clones once more), then copies the pixels out row by row. Only the intermediate copies are
 * disposed; the caller's bitmap stays alive.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Custom.RaldeRioAPI;

namespace App.Printing
{
    /// <summary>
    /// Conversion methods for enumerations, flags, byte arrays and bitmaps.
    /// </summary>
    internal static class ConversionHelpers
    {
        public static string GetDescription(this Enum value)
        {
            // GetField returns null when the value is not a single named member, such as an
            // undefined number, so the empty array makes the method fall back to ToString.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString())
                ?.GetCustomAttributes(typeof(DescriptionAttribute), false) ?? new DescriptionAttribute[0];
            if (attributes.Length == 0)
            {
                return value.ToString();
            }
            return attributes[0].Description;
        }

        public static uint BoolToUInt(bool value)
        {
            if (value)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns true if the value is non-zero; otherwise, returns false.
        /// </summary>
        public static bool UIntToBool(uint value)
        {
            if (value == 0)
            {
                return false;
            }
            return true;
        }

        public static string FormatByteArray(byte[] bytes)
        {
            // The result starts with a decoded prefix; each byte then appends a decoded separator,
            // the byte formatted by a decoded format string, and a decoded suffix.
            string result = COMPort.Decoder.DecodeString(1269567082, 3, typeof(PrinterApi.UintByteCallB), 0);
            for (int i = 0; i < bytes.Length; i++)
            {
                result = string.Concat(result,
                    RaldeRioDevice.DecodeString(59167450, 17, 3, 15),
                    string.Format(COMPort.Decoder.DecodeString(1269567420, 7, typeof(PrinterApi.UintRefUintCallC), 2), bytes[i]),
                    COMPort.Decoder.DecodeString(1269567409, 3, typeof(PrinterApi.NoArgCall), 13));
            }
            return result;
        }

        public static void ConvertTo24Bpp(ref Bitmap bitmap)
        {
            Bitmap converted = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(converted))
            {
                Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                graphics.DrawImage(bitmap, bounds);
            }
            // The bitmap passed in by reference is disposed and its reference replaced, so any
            // other reference to the old bitmap is no longer usable.
            bitmap.Dispose();
            bitmap = CloneBitmap(converted);
            converted.Dispose();
        }

        public static Bitmap CloneBitmap(Bitmap source)
        {
            Bitmap clone = null;
            // Any exception is swallowed, so callers can receive null.
            try
            {
                lock (source)
                {
                    Rectangle bounds = new Rectangle(0, 0, source.Width, source.Height);
                    clone = new Bitmap(bounds.Width, bounds.Height, source.PixelFormat);
                    clone.SetResolution(source.HorizontalResolution, source.VerticalResolution);
                    Graphics graphics = Graphics.FromImage(clone);
                    graphics.DrawImage(source, bounds);
                    graphics.Dispose();
                }
            }
            catch (Exception) { }
            return clone;
        }

        public static byte[] GetBitmapBytes(Bitmap bitmap, ref uint width, ref uint height)
        {
            Bitmap image = CloneBitmap(bitmap);
            ConvertTo24Bpp(ref image);
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            // GDI+ pads each row to a multiple of 4 bytes, so Stride can be longer than Width * 3.
            byte[] buffer = new byte[data.Stride * image.Height];
            Marshal.Copy(data.Scan0, buffer, 0, buffer.Length);
            image.UnlockBits(data);
            int rowLength = image.Width * 3;
            byte[] pixels = new byte[rowLength * image.Height];
            // This strips the row padding; for width 5, rowLength is 15 and Stride is 16, so one
            // byte per row is dropped. Pixels stay in the blue-green-red order GDI+ uses.
            for (int row = 0; row < image.Height; row++)
            {
                Array.Copy(buffer, row * data.Stride, pixels, row * rowLength, rowLength);
            }
            width = (uint)image.Width;
            height = (uint)image.Height;
            image.Dispose();
            return pixels;
        }
    }
}
