using System;
using App.Printing;

namespace Custom.RaldeRioAPI
{
    /// <summary>
    /// Font settings for printing text.
    /// </summary>
    public class PrintFontSettings
    {
        public enum FontSize : byte
        {
            FONT_SIZE_X1 = 0x00, //!< Normal size
            FONT_SIZE_X2 = 0x01, //!< Double size
            FONT_SIZE_X3 = 0x02, //!< Triple size
            FONT_SIZE_X4 = 0x03, //!< Four times the normal size
            FONT_SIZE_X5 = 0x04, //!< Five times the normal size
            FONT_SIZE_X6 = 0x05, //!< Six times the normal size
            FONT_SIZE_X7 = 0x06, //!< Seven times the normal size
            FONT_SIZE_X8 = 0x07 //!< Eight times the normal size
        };

        public enum FontJustification : byte
        {
            FONT_JUST_LEFT = 0x00, //!< Left aligned text
            FONT_JUST_CENTER = 0x01, //!< Centered text
            FONT_JUST_RIGHT = 0x02 //!< Right aligned text
        };

        public enum FontType : byte
        {
            FONT_TYPE_A = 0x00, //!< Font A (normal characters)
            FONT_TYPE_B = 0x01 //!< Font B (condensed characters)
        };

        public enum FontInternationalCharset : byte
        {
            FONT_CS_USA = 0x00, //!< U.S.A.
            FONT_CS_FRANCE = 0x01, //!< France
            FONT_CS_GERMANY = 0x02, //!< Germany
            FONT_CS_UK = 0x03, //!< United Kingdom
            FONT_CS_DENMARK = 0x04, //!< Denmark
            FONT_CS_SWEDEN = 0x05, //!< Sweden
            FONT_CS_ITALY = 0x06, //!< Italy
            FONT_CS_SPAIN = 0x07 //!< Spain
        };

        public PrintFontSettings()
        {
            WidthSize = FontSize.FONT_SIZE_X1;
            HeightSize = FontSize.FONT_SIZE_X1;
            Justification = FontJustification.FONT_JUST_LEFT;
            FontKind = FontType.FONT_TYPE_A;
            Charset = FontInternationalCharset.FONT_CS_USA;
        }

        /// <summary>Gets or sets the character width.</summary>
        public FontSize WidthSize { get; set; }
        /// <summary>Gets or sets the character height.</summary>
        public FontSize HeightSize { get; set; }
        /// <summary>Gets or sets the text justification.</summary>
        public FontJustification Justification { get; set; }
        /// <summary>Gets or sets the font.</summary>
        public FontType FontKind { get; set; }
        /// <summary>Gets or sets the international character set.</summary>
        public FontInternationalCharset Charset { get; set; }
        /// <summary>Gets or sets the style flags.</summary>
        public byte Flags { get; set; }
        /// <summary>Gets or sets the font weight.</summary>
        public uint Weight { get; set; }
        /// <summary>Gets or sets the character pitch.</summary>
        public uint Pitch { get; set; }
        /// <summary>Gets or sets the print color.</summary>
        public uint ColorValue { get; set; }
        /// <summary>Gets or sets the print angle.</summary>
        public short Angle { get; set; }
        /// <summary>Gets or sets the character spacing.</summary>
        public short Spacing { get; set; }

        internal DeviceInterop.FontSettingsData Get()
        {
            DeviceInterop.FontSettingsData data = new DeviceInterop.FontSettingsData();
            data.WidthSize = WidthSize; data.HeightSize = HeightSize; data.Justification = Justification; data.FontKind = FontKind; data.Charset = Charset;
            data.Flags = Flags; data.Weight = Weight; data.Pitch = Pitch; data.ColorValue = ColorValue; data.Angle = Angle; data.Spacing = Spacing;
            return data;
        }

        public override string ToString()
        {
            return "Width Size = " + WidthSize + "\r\n" +
                "Height Size = " + HeightSize + "\r\n" +
                "Justification = " + Justification + "\r\n" +
                "Font Type = " + FontKind + "\r\n" +
                "Charset = " + Charset + "\r\n" +
                "Flags = " + Flags + "\r\n" +
                "Weight = " + Weight + "\r\n" +
                "Pitch = " + Pitch + "\r\n" +
                "Color = " + ColorValue + "\r\n" +
                "Angle = " + Angle + "\r\n" +
                "Spacing = " + Spacing;
        }
    }
}
