using System;
using App.Printing;

namespace Custom.RaldeRioAPI
{
    /// <summary>
    /// Settings for printing a barcode.
    /// </summary>
    public class PrintBarcodeSettings
    {
        /// <summary>
        /// Values are explicit so each member keeps its byte code; Get passes these enum values on
        /// unchanged, so renumbering changes what the device layer receives.
        /// </summary>
        public enum BarcodeAlign : byte
        {
            BARCODE_ALIGN_LEFT = 0x00, //!< Barcode aligned to the left
            BARCODE_ALIGN_CENTER = 0x01, //!< Barcode centered
            BARCODE_ALIGN_RIGHT = 0x02 //!< Barcode aligned to the right
        };

        public enum BarcodeHRIPosition : byte
        {
            BARCODE_HRI_NONE = 0x00, //!< No human readable text
            BARCODE_HRI_TOP = 0x01, //!< Human readable text above the barcode
            BARCODE_HRI_BOTTOM = 0x02, //!< Human readable text below the barcode
            BARCODE_HRI_TOPBOTTOM = 0x03 //!< Human readable text above and below the barcode
        };

        /// <summary>
        /// Codes run from 0x00 to 0x0A with no gaps, yet a byte above 0x0A cast to this type is
        /// still accepted by the property.
        /// </summary>
        public enum BarcodeType : byte
        {
            BARCODE_TYPE_UPCA = 0x00, //!< UPC-A
            BARCODE_TYPE_UPCE = 0x01, //!< UPC-E
            BARCODE_TYPE_EAN13 = 0x02, //!< EAN-13
            BARCODE_TYPE_EAN8 = 0x03, //!< EAN-8
            BARCODE_TYPE_CODE39 = 0x04, //!< Code 39
            BARCODE_TYPE_ITF = 0x05, //!< Interleaved 2 of 5
            BARCODE_TYPE_CODABAR = 0x06, //!< Codabar
            BARCODE_TYPE_CODE93 = 0x07, //!< Code 93
            BARCODE_TYPE_CODE128 = 0x08, //!< Code 128
            BARCODE_TYPE_PDF417 = 0x09, //!< PDF417
            BARCODE_TYPE_QRCODE = 0x0A //!< QR Code
        };

        /// <summary>
        /// Backing store of an Ethernet device's settings.
        /// </summary>
        internal class SettingsStore
        {
            internal uint IPPort;
            internal string MACAddress;
            internal string DeviceName;
        }

        /// <summary>
        /// Defaults are a 200 by 100 dot Code 128 barcode, unrotated, left aligned, with text
        /// below.
        /// </summary>
        public PrintBarcodeSettings()
        {
            Width = 200;
            Height = 100;
            Rotation = 0;
            Alignment = BarcodeAlign.BARCODE_ALIGN_LEFT;
            HriPosition = BarcodeHRIPosition.BARCODE_HRI_BOTTOM;
            Symbology = BarcodeType.BARCODE_TYPE_CODE128;
        }

        /// <summary>Gets or sets the barcode width in dots.</summary>
        public uint Width { get; set; }
        /// <summary>Gets or sets the barcode height in dots.</summary>
        public uint Height { get; set; }
        /// <summary>Gets or sets the rotation in degrees.</summary>
        public uint Rotation { get; set; }
        /// <summary>Gets or sets the barcode alignment.</summary>
        public BarcodeAlign Alignment { get; set; }
        /// <summary>Gets or sets where the human readable text goes.</summary>
        public BarcodeHRIPosition HriPosition { get; set; }
        /// <summary>Gets or sets the barcode type.</summary>
        public BarcodeType Symbology { get; set; }

        /// <summary>
        /// Copies all six properties as they stand; nothing here checks ranges or that enum values
        /// are defined.
        /// </summary>
        internal DeviceInterop.BarcodeSettingsData Get()
        {
            DeviceInterop.BarcodeSettingsData data = new DeviceInterop.BarcodeSettingsData();
            data.Width = Width; data.Height = Height; data.Rotation = Rotation; data.Alignment = Alignment; data.HriPosition = HriPosition; data.Symbology = Symbology;
            return data;
        }

        /// <summary>
        /// Gives one field per line, joined by CRLF with no trailing newline; enum fields print by
        /// member name, or as a number if undefined.
        /// </summary>
        public override string ToString()
        {
            return "Width = " + Width + "\r\n" +
                "Height = " + Height + "\r\n" +
                "Rotation = " + Rotation + "\r\n" +
                "Alignment = " + Alignment + "\r\n" +
                "HRI Position = " + HriPosition + "\r\n" +
                "Type = " + Symbology;
        }
    }
}
