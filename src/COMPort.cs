/*
 * Wraps one serial port's settings record, exposing its name and a text dump, and defines the
 * byte-coded serial settings enums. The class also hosts a static table of texts and the helpers
 * that resolve a text from a numeric key. Every DecodeString and DecodeFormat variant subtracts an
 * offset from a key and passes the difference to LookUp. The nested Decoder and ConversionHelper
 * classes route to the same LookUp, so all callers share one table.
 */
using System;
using System.Collections.Generic;
using App.Printing;

namespace Custom.RaldeRioAPI
{
    /// <summary>
    /// Represents a serial (COM) port that a printer is connected to.
    /// </summary>
    public class COMPort
    {
        /// <summary>
        /// The values are byte codes counting up from 0x00, not the rates themselves: 9600 bps is
        /// 0x03 and 115200 bps is 0x07.
        /// </summary>
        public enum Com_Settings_Baudrate : byte
        {
            COM_BAUDRATE_1200 = 0x00, //!< 1200 bps
            COM_BAUDRATE_2400 = 0x01, //!< 2400 bps
            COM_BAUDRATE_4800 = 0x02, //!< 4800 bps
            COM_BAUDRATE_9600 = 0x03, //!< 9600 bps
            COM_BAUDRATE_19200 = 0x04, //!< 19200 bps
            COM_BAUDRATE_38400 = 0x05, //!< 38400 bps
            COM_BAUDRATE_57600 = 0x06, //!< 57600 bps
            COM_BAUDRATE_115200 = 0x07 //!< 115200 bps
        };

        public enum Com_Settings_Parity : byte
        {
            COM_PARITY_NONE = 0x00, //!< No parity bit
            COM_PARITY_ODD = 0x01, //!< Odd parity
            COM_PARITY_EVEN = 0x02 //!< Even parity
        };

        /// <summary>
        /// These are codes, not counts: 8 data bits is 0x01 and 7 is 0x00. The stop-bit enum below
        /// follows the same rule, with 2 stop bits as 0x01.
        /// </summary>
        public enum Com_Settings_NBits : byte
        {
            COM_BITS_7 = 0x00, //!< 7 data bits
            COM_BITS_8 = 0x01 //!< 8 data bits
        };

        public enum Com_Settings_StopBits : byte
        {
            COM_STOPBITS_1 = 0x00, //!< 1 stop bit
            COM_STOPBITS_2 = 0x01 //!< 2 stop bits
        };

        public enum Com_Settings_FlowControl : byte
        {
            COM_FLOWCONTROL_NONE = 0x00, //!< No flow control
            COM_FLOWCONTROL_XONXOFF = 0x01, //!< Software flow control (XON/XOFF)
            COM_FLOWCONTROL_HARDWARE = 0x02 //!< Hardware flow control (RTS/CTS)
        };

        #region Private members

        /// <summary>
        /// Only the constructor sets this record. Port, ToString and GetCcwComPortRef all read it.
        /// </summary>
        DeviceInterop.ComSettingsData comSettings;

        /// <summary>
        /// The text behind every decoder call, by the call's key less its offset.
        /// </summary>
        private static readonly Dictionary<int, string> StringTable = new Dictionary<int, string>
        {
            { 1375502683, "RaldeRioAPI.dll" },
            { 1215258903, "RaldeRioInitLibrary" },
            { 1269567322, "RaldeRioDeInitLibrary" },
            { 59167258, "RaldeRioCloseDevice" },
            { 1394000897, "RaldeRioGetLastError" },
            { 1375503053, "RaldeRioGetAPIVersion" },
            { 367721067, "RaldeRioGetProductId" },
            { 1215258968, "RaldeRioGetFirmwareVersion" },
            { 1269567274, "RaldeRioGetDeviceModel" },
            { 59167311, "RaldeRioGetCommPortType" },
            { 1394000913, "RaldeRioGetPrintAvailable" },
            { 1375503037, "RaldeRioGetPrinterResolution" },
            { 367721346, "RaldeRioGetPrintWidth" },
            { 1215258995, "RaldeRioSetPrintWidth" },
            { 1269567275, "RaldeRioGetReadTimeout" },
            { 59167367, "RaldeRioSetReadTimeout" },
            { 1394001880, "RaldeRioGetWriteTimeout" },
            { 1375502985, "RaldeRioSetWriteTimeout" },
            { 367721384, "RaldeRioClearReadBuffer" },
            { 1215259004, "RaldeRioClearWriteBuffer" },
            { 1269567440, "RaldeRioReadData" },
            { 59167395, "RaldeRioWriteData" },
            { 1394001872, "RaldeRioFeed" },
            { 1375503014, "RaldeRioCut" },
            { 367721414, "RaldeRioEject" },
            { 1215259027, "RaldeRioEjectWithTimeout" },
            { 1269567397, "RaldeRioPresent" },
            { 59167438, "RaldeRioAlign" },
            { 1394001865, "RaldeRioOpenCashDrawer" },
            { 1375503008, "RaldeRioPrinterIsReady" },
            { 367721422, "RaldeRioGetPrinterFullStatus" },
            { 1215259046, "RaldeRioPrintText" },
            { 1269567366, "RaldeRioPrintTextWithFont" },
            { 59167481, "RaldeRioSetFlag" },
            { 1394001832, "RaldeRioSetGrMode" },
            { 1375502897, "RaldeRioSetPageModeToRoll" },
            { 367721253, "RaldeRioPrintImageFromPath" },
            { 1215259113, "RaldeRioPrintImageRaw" },
            { 1269566513, "RaldeRioSetGraphicsTopMargin" },
            { 59167001, "RaldeRioGetGraphicsTopMargin" },
            { 1394001763, "RaldeRioPrintBarcode" },
            { 1375502875, "RaldeRioPrintBarcodeBytes" },
            { 367721303, "RaldeRioGetVariable" },
            { 1269566472, "RaldeRioSetVariable" },
            { 1394001746, "RaldeRioBinDataToPrintSpooler" },
            { 1375502792, "RaldeRioBinFileToPrintSpooler" },
            { 367721329, "RaldeRioEnumInstalledPrinters" },
            { 1215259125, "RaldeRioOpenInstalledPrinter" },
            { 1269566490, "RaldeRioEnumUSBDevices" },
            { 1394001706, "RaldeRioOpenPrinterUSB" },
            { 59167030, "RaldeRioOpenPrinterUSBById" },
            { 1375502832, "RaldeRioEnumETHDevices" },
            { 367720599, "RaldeRioOpenPrinterETH" },
            { 1215259169, "RaldeRioOpenPrinterETHDevice" },
            { 1269566701, "RaldeRioEnumCOMPorts" },
            { 59167061, "RaldeRioOpenPrinterCOM" },
            { 1394001640, "RaldeRioOpenPrinterCOMPort" },
            { 1394001294, "API_VERSION" },
            { 1375502720, "AUTO_RECONNECT" },
            { 1375502765, "STATUS_CHECK" },
            { 1375502763, "STATUS_CHECK" },
            { 1269567079, "" },
            { 1269567081, "" },
            { 1269567406, "" },
            { 1394001131, "IP Address = " },
            { 1269567213, "\r\nIP Port = " },
            { 1375503241, "\r\nMAC Address = " },
            { 59167543, "\r\nDevice Name = " },
            { 1394001377, "Missing \"Visual C++ Redistributable Package for Visual Studio 2015\"" },
            { 1215258678, "Missing \"Visual C++ Redistributable Package for Visual Studio 2015\": unable to load function {0}" },
            { 1394001200, "Unable to load library {0} (error {1})" },
            { 1269567057, "Function {0} not found in the library" },
            { 1375503330, "Function not found in the library (error {0})" },
            { 59167410, "RaldeRioAPIWrapException {0}: {1}" },
            { 59167415, "RaldeRioAPIWrapException {0}: {1}" },
            { 59167416, "RaldeRioAPIWrapException {0}: {1}" },
            { 59167269, " is not an enumeration" },
            { 59167312, " is not a defined value of " },
            { 1269567232, "'{0}' is not a defined value of {1}" },
            { 1375503117, "HKEY_LOCAL_MACHINE" },
            { 1375502859, "HKEY_CURRENT_USER" },
            { 59167433, " " },
            { 1269567413, "0x{0:X2}" },
        };

        #endregion

        /// <summary>
        /// The constructor is internal, so only this assembly creates ports, each from a settings
        /// record.
        /// </summary>
        internal COMPort(DeviceInterop.ComSettingsData data)
        {
            comSettings = data;
        }

        /// <summary>
        /// Gets the port name (e.g. COM1).
        /// </summary>
        public string Port
        {
            get { return comSettings.PortName; }
        }

        /// <summary>
        /// Returns the record the constructor stored. Being internal, it is out of reach of public
        /// callers, who see only Port and ToString.
        /// </summary>
        internal DeviceInterop.ComSettingsData GetCcwComPortRef()
        {
            return comSettings;
        }

        public override string ToString()
        {
            // The output has one "Name = value" pair per line, joined with CRLF and with no
            // trailing newline.
            return "Port = " + Port + "\r\n" +
                "Baudrate = " + comSettings.Baudrate + "\r\n" +
                "Parity = " + comSettings.Parity + "\r\n" +
                "Data Bits = " + comSettings.DataBits + "\r\n" +
                "Stop Bits = " + comSettings.StopBits + "\r\n" +
                "Flow Control = " + comSettings.FlowControl;
        }

        #region Helpers

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for a key missing from the table;
        /// there is no fallback text. Several keys map to the same text, so different keys can
        /// decode alike.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string LookUp(int index)
        {
            return StringTable[index];
        }

        /// <summary>
        /// Only key and offset are read, and owner and key2 are ignored. For example, key 59167270
        /// with offset 1 looks up 59167269 and yields " is not an enumeration".
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string DecodeString(int key, int offset, object owner, int key2)
        {
            return LookUp(key - offset);
        }

        /// <summary>
        /// Here the key is second and the offset fourth, unlike the overload above. A call whose
        /// first argument is a Type or null binds to this one, so swapped positions yield a
        /// different key or a KeyNotFoundException.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string DecodeString(Type owner, int key, object unused, int offset)
        {
            return LookUp(key - offset);
        }

        /// <summary>
        /// string.Format fills only {0} with arg. For example, the text "Function {0} not found in
        /// the library" with arg "X" gives "Function X not found in the library". A text that also
        /// has {1} makes string.Format throw FormatException, because only one value is passed.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string DecodeFormat(Type owner, int key, object arg, int offset)
        {
            return string.Format(LookUp(key - offset), arg);
        }

        /// <summary>
        /// This class holds no table of its own; both overloads resolve through the outer LookUp.
        /// </summary>
        internal static class Decoder
        {
            [System.Security.SecuritySafeCritical]
            internal static string DecodeString(int key, int offset, Type owner, int key2)
            {
                return LookUp(key - offset);
            }

            /// <summary>
            /// The offset comes before the key in this overload, the reverse of the outer Type
            /// overload.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            internal static string DecodeString(Type owner, int offset, int key)
            {
                return LookUp(key - offset);
            }
        }

        /// <summary>
        /// This overload has the same argument shape and lookup as Decoder's first overload,
        /// resolving through the same table.
        /// </summary>
        internal static class ConversionHelper
        {
            [System.Security.SecuritySafeCritical]
            internal static string DecodeString(int key, int offset, Type owner, int key2)
            {
                return LookUp(key - offset);
            }

            /// <summary>
            /// Backing store of the USB device identification.
            /// </summary>
            internal class DeviceData
            {
                /// <summary>
                /// These are plain fields with no constructor, so a new DeviceData holds 0, 0 and
                /// null until they are set.
                /// </summary>
                internal short VendorId;      //!< Vendor ID
                internal short ProductId;     //!< Product ID
                internal string SerialNumber; //!< Serial number
            }
        }

        #endregion
    }
}
