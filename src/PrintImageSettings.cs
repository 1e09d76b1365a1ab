using System;
using App.Printing;

namespace Custom.RaldeRioAPI
{
    /// <summary>
    /// Settings for printing an image.
    /// </summary>
    public class PrintImageSettings
    {
        public enum ImageAlign : byte
        {
            IMAGE_ALIGN_LEFT = 0x00, //!< Image aligned to the left
            IMAGE_ALIGN_CENTER = 0x01, //!< Image centered
            IMAGE_ALIGN_RIGHT = 0x02 //!< Image aligned to the right
        };

        public enum ImageScale : byte
        {
            IMAGE_SCALE_NONE = 0x00, //!< Image printed at its own size
            IMAGE_SCALE_TO_WIDTH = 0x01, //!< Image scaled to the print width
            IMAGE_SCALE_TO_FIT = 0x02 //!< Image scaled down only when wider than the print width
        };

        public enum ImageGRMode : byte
        {
            IMAGE_GR_MODE_THRESHOLD = 0x00, //!< Black where darker than the threshold
            IMAGE_GR_MODE_DITHERING = 0x01 //!< Dithered grey levels
        };

        public enum RAWBitDepth : byte
        {
            RAW_BIT_DEPTH_1 = 0x00, //!< 1 bit a pixel
            RAW_BIT_DEPTH_8 = 0x01, //!< 8 bits a pixel (grey levels)
            RAW_BIT_DEPTH_24 = 0x02 //!< 24 bits a pixel (RGB)
        };

        public PrintImageSettings()
        {
            Alignment = ImageAlign.IMAGE_ALIGN_LEFT;
            Scale = ImageScale.IMAGE_SCALE_NONE;
        }

        /// <summary>Gets or sets the image alignment.</summary>
        public ImageAlign Alignment { get; set; }
        /// <summary>Gets or sets the horizontal offset.</summary>
        public uint OffsetX { get; set; }
        /// <summary>Gets or sets the vertical offset.</summary>
        public uint OffsetY { get; set; }
        /// <summary>Gets or sets the image scaling.</summary>
        public ImageScale Scale { get; set; }

        internal DeviceInterop.ImageSettingsData Get()
        {
            DeviceInterop.ImageSettingsData data = new DeviceInterop.ImageSettingsData();
            data.Alignment = Alignment; data.OffsetX = OffsetX; data.OffsetY = OffsetY; data.Scale = Scale;
            return data;
        }

        public override string ToString()
        {
            return "Alignment = " + Alignment + "\r\n" +
                "Offset X = " + OffsetX + "\r\n" +
                "Offset Y = " + OffsetY + "\r\n" +
                "Scale = " + Scale;
        }
    }
}
