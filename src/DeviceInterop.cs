using System;
using System.Runtime.InteropServices;
using Custom.RaldeRioAPI;

namespace App.Printing
{
    // P/Invoke structs

    internal static class DeviceInterop
    {
        #region Consts
        /// <summary>
        /// The structs below write their sizes as literals, so changing this constant alone leaves
        /// their layout as it is.
        /// </summary>
        internal const int DefaultBufferSize = 1024;
        #endregion

        #region Structures
        /// <summary>
        /// Structure of serializing print font settings
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct FontSettingsData
        {
            /// <summary>
            /// With Pack = 1 and sequential layout, each field follows the previous one with no
            /// padding. Field order, types and enum sizes are therefore part of the native layout,
            /// and reordering shifts every later field.
            /// </summary>
            public PrintFontSettings.FontSize WidthSize;
            public PrintFontSettings.FontSize HeightSize;
            public PrintFontSettings.FontJustification Justification;
            public PrintFontSettings.FontType FontKind;
            public PrintFontSettings.FontInternationalCharset Charset;
            public byte Flags;
            public uint Weight;
            public uint Pitch;
            public uint ColorValue;
            public Int16 Angle;
            public Int16 Spacing;
            /// <summary>
            /// This is marshalled inline as 1024 bytes inside the struct, not as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] RawBuffer;
        }

        /// <summary>
        /// Structure of serializing print image settings
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct ImageSettingsData
        {
            public PrintImageSettings.ImageAlign Alignment;
            public uint OffsetX;
            public uint OffsetY;
            public PrintImageSettings.ImageScale Scale;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1023)]
            public byte[] Payload;
        }

        /// <summary>
        /// Structure of serializing a block of counters
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct CounterBlock
        {
            /// <summary>
            /// The fifteen uint slots take 60 bytes, so Payload starts at offset 60.
            /// </summary>
            public uint Slot0;
            public uint Slot1;
            public uint Slot2;
            public uint Slot3;
            public uint Slot4;
            public uint Slot5;
            public uint Slot6;
            public uint Slot7;
            public uint Slot8;
            public uint Slot9;
            public uint Slot10;
            public uint Slot11;
            public uint Slot12;
            public uint Slot13;
            public uint Slot14;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] Payload;
        }

        /// <summary>
        /// Storage structure for submitting port configuration data
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct ComSettingsData
        {
            /// <summary>
            /// With ByValTStr and CharSet.Unicode, this is 1024 UTF-16 characters (2048 bytes)
            /// inline. The terminator takes one place, so longer names are cut to 1023 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string PortName;
            /// <summary>
            /// The five settings are byte enums and take one byte each, at offsets 2048 to 2052.
            /// Buffer starts at 2053, and the whole struct is 4101 bytes.
            /// </summary>
            public COMPort.Com_Settings_Baudrate Baudrate;
            public COMPort.Com_Settings_Parity Parity;
            public COMPort.Com_Settings_NBits DataBits;
            public COMPort.Com_Settings_StopBits StopBits;
            public COMPort.Com_Settings_FlowControl FlowControl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
            public byte[] Buffer;
        }

        /// <summary>
        /// Structure of serializing print barcode settings
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct BarcodeSettingsData
        {
            public uint Width;
            public uint Height;
            public uint Rotation;
            public PrintBarcodeSettings.BarcodeAlign Alignment;
            public PrintBarcodeSettings.BarcodeHRIPosition HriPosition;
            public PrintBarcodeSettings.BarcodeType Symbology;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024 - 1)]
            public byte[] Payload;
        }

        /// <summary>
        /// Storage structure for submitting USB device data
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct UsbDeviceData
        {
            /// <summary>
            /// Because these fields are signed, vendor and product IDs above 0x7FFF come out
            /// negative. Program compares them as short, so both sides agree.
            /// </summary>
            public Int16 VendorId;
            public Int16 ProductId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string SerialNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string ProductName;
            public USBDevice.UsbInterfaceType InterfaceType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2043)]
            public byte[] Payload;
        }

        /// <summary>
        /// Storage structure for submitting named record data
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct RecordData
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string Name;
            public uint Size;
            public uint Flags;
            /// <summary>
            /// At 10 x 1024 = 10240 bytes, this payload follows a 2048-byte name and two uints.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024 * 10)]
            public byte[] Payload;
        }

        /// <summary>
        /// Status transmission order for printer status monitoring
        /// </summary>
        internal enum OperationMode : byte
        {
            /// <summary>
            /// Printing overall state
            /// </summary>
            Mode0 = 0x0,

            /// <summary>
            /// Pager sensor status (printer cover placement sensor)
            /// </summary>
            Mode1 = 0x1,

            /// <summary>
            /// Cash drawer open/close state
            /// </summary>
            Mode2 = 0x2,

            /// <summary>
            /// Receipt sensor status (spring empty/not empty/near end)
            /// </summary>
            Mode3 = 0x3,

            /// <summary>
            /// Label sensor status (label on/off/near end)
            /// </summary>
            Mode4 = 0x4,

            /// <summary>
            /// Pager Head State
            /// </summary>
            Mode5 = 0x5,

            /// <summary>
            /// card state
            /// </summary>
            Mode6 = 0x6,

            /// <summary>
            /// ticket holder state
            /// </summary>
            Mode7 = 0x7,
        }

        /// <summary>
        /// Storage structure for submitting Ethernet device data
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct DocumentInfoData
        {
            /// <summary> IP address </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string IPAddress;
            /// <summary> IP port </summary>
            public uint IPPort;
            /// <summary> MAC address </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string MACAddress;
            /// <summary> Device name </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string DeviceName;
            /// <summary> 保留字段 </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024 * 2)]
            public byte[] Payload;
        }
        #endregion
    }
}
