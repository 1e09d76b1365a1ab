/*
 * Defines the exception the wrapper raises for device-library failures. It pairs a code from the
 * nested enum with a readable description. Low-level results occupy 0 to 18, high-level wrapper
 * errors start at 0xFFFF01, and uint.MaxValue marks an unknown error. CheckResult tests a raw
 * return value for success, and a raw value can be turned into an exception through the uint
 * constructor. The constructors that take a code, apart from the copy constructor, build a
 * description from the member's Description attribute and write an error-level Logger entry.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using App.Printing;


using long_t = System.Int64;
using ulong_t = System.UInt64;
using int_t = System.Int32;
using uint_t = System.UInt32;
using short_t = System.Int16;
using ushort_t = System.UInt16;
using byte_t = System.Byte;
using char_t = System.Char;
using bool_t = System.Boolean;
using string_t = System.String;
using wchar_t = System.Char;
using wstring_t = System.String;

using HANDLE = System.IntPtr;
using LPINT = System.Int32;
using LPUINT = System.UInt32;
[assembly: CLSCompliant(true)]

namespace Custom.RaldeRioAPI
{
    /// <summary>
    /// High level Exeption include error code
    /// </summary>
    public class RaldeRioAPIWrapException : Exception
	{
        /// <summary>
        /// Error code enum def
        /// </summary>
        public enum RaldeRioAPIWrapError : uint
        {
            /// <summary>
            /// RESULT_OK is implicitly 0, the only value CheckResult accepts; the following members
            /// count up by one, ending at RESULT_COMMUNICATIONBUSY = 18.
            /// </summary>
            [System.ComponentModel.Description("No error")]
            RESULT_OK,///< 0: No Error

            //////////////////////////////////////////////
            // Low Level Libray Return Error
            [System.ComponentModel.Description("Open port or device Error")]
            RESULT_OPENDEVICEERROR,///< 1: Open port or device Error
            [System.ComponentModel.Description("Function not supported by this device")]
            RESULT_UNSUPPORTEDFUNCTION,///< 2: Function not supported by this device
            [System.ComponentModel.Description("Parameter value not valid")]
            RESULT_INVALIDPARAMETER,///< 3: Parameter value not valid
            [System.ComponentModel.Description("Buffer small")]
            RESULT_SMALLBUFFER,///< 4: Buffer small
            [System.ComponentModel.Description("A parameter is NULL")]
            RESULT_NULLPOINTER,///< 5: A parameter is NULL
            [System.ComponentModel.Description("Low Level library not initialized")]
            RESULT_NOTINIZIALIZED,///< 6: Low Level library not initialized
            [System.ComponentModel.Description("Device ID not valid or unknown")]
            RESULT_INVALIDDEVICEID,///< 7: Device ID not valid or unknown
            [System.ComponentModel.Description("Read data error")]
            RESULT_READERROR,///< 8: Read data error
            [System.ComponentModel.Description("Write data error")]
            RESULT_WRITEERROR,///< 9: Write data error
            [System.ComponentModel.Description("Device unknown or unsupported")]
            RESULT_UNSUPPORTEDDEVICE,///< 10: Device unknown or unsupported
            [System.ComponentModel.Description("Communication error")]
            RESULT_COMMUNICATIONERROR,///< 11: Communication error
            [System.ComponentModel.Description("Barcode type unknown or unsupported")]
            RESULT_BARCODEUNSUPPORTEDERROR,///< 12: Barcode type unknown or unsupported
            [System.ComponentModel.Description("Barcode width wrong or bigger than print width")]
            RESULT_BARCODEWIDTHERROR,///< 13: Barcode width wrong or bigget than print width
            [System.ComponentModel.Description("Device already open")]
            RESULT_DEVICEALREADYOPENERROR,///< 14: Device already open
            [System.ComponentModel.Description("Printer not found")]
            RESULT_PRINTERNOTEXISTERROR,///< 15: Printer not found
            [System.ComponentModel.Description("Printer unknow")]
            RESULT_UNKNOWPRINTERERROR,///< 16: Printer unknow
            [System.ComponentModel.Description("File not found or open error")]
            RESULT_OPENFILEERROR,///< 17: File not found or open error
            [System.ComponentModel.Description("The communication with the device is busy")]
            RESULT_COMMUNICATIONBUSY,///< 18: The communication with the device is busy



            //////////////////////////////////////////////
            // High Level Libray API Error
            [System.ComponentModel.Description("The library has already been initialized. Please deinitialize and reinitialize library")]
            ERR_LIBRARY_ALREADY_INITIALIZED = 0xFFFF01, 
            /// <summary>
            /// Members after the explicit 0xFFFF01 continue implicitly, so this one is 0xFFFF02 and
            /// ERR_LIBRARY_NOTINIZIALIZED ends the range at 0xFFFF07.
            /// </summary>
            [System.ComponentModel.Description("Library function not found. There is a misalignment between libraries. Please update your libraries")]
            ERR_LIBRARY_MISALIGNMENT, 
            [System.ComponentModel.Description("Library not loaded")]
            ERR_LIBRARY_NOT_LOADED, 
            [System.ComponentModel.Description("Missing \"Visual C++ Redistributable Package for Visual Studio 2015\"!")]
            ERR_MISSING_CPP_REDISTRIBUABLE_PACKAGE,
            /// <summary>
            /// This member (0xFFFF05) is the fallback the uint constructor substitutes for raw
            /// values that name no member.
            /// </summary>
            [System.ComponentModel.Description("The library returns a unsupported error value. Please update your libraries")]
            ERR_LIBRARY_UNSUPPORTED_RETURN,
            [System.ComponentModel.Description("The hight and low level libraries are incompatible. Please update your libraries")]
            ERR_LIBRARY_INCOMPATIBLE_DLL, 
            [System.ComponentModel.Description("Hight Level library not initialized")]
            ERR_LIBRARY_NOTINIZIALIZED, 
         


            //////////////////////////////////////////////
            // Extra Error
            [System.ComponentModel.Description("Unknow Error")]
            RESULT_UNKNOWERROR = uint.MaxValue, ///< Unknow Error
        };

        /// <summary>
        /// Stays at its default, RESULT_OK, in the constructors that take only a message or an
        /// inner exception.
        /// </summary>
        RaldeRioAPIWrapError errorCode;
        public string ErrorDescription => description; 
        public RaldeRioAPIWrapError ErrorCode => errorCode; 


        /// <summary>
        /// Returns true only for zero, which is RESULT_OK; any other raw result, defined or not,
        /// counts as failure.
        /// </summary>
        internal static bool CheckResult(uint err)
        {
            return err == 0;
        }

        internal RaldeRioAPIWrapException():base()
        {
        }
        internal RaldeRioAPIWrapException(string message) : base(message)
        {
        }
        internal RaldeRioAPIWrapException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// The initializer runs before every constructor body, so this text survives only in the
        /// constructors that never assign description.
        /// </summary>
        private string description = "Unknow Error";
        /// <summary>
        /// Keeps the caller's message both as Exception.Message and as ErrorDescription.
        /// </summary>
        internal RaldeRioAPIWrapException(string message, Exception inner, RaldeRioAPIWrapError code) : base(message, inner)
        {
            errorCode = code;
            description = message;
            Logger.Write(Logger.GetSource(), Logger.ErrorLevel, $"RaldeRioAPIWrapException {description}");
        }

        /// <summary>
        /// No message reaches the base class here, so Exception.Message keeps its default text and
        /// the built text is only in ErrorDescription.
        /// </summary>
        internal RaldeRioAPIWrapException(RaldeRioAPIWrapError error)
        {
            description = ConversionHelpers.GetDescription(error);
            // "X" formats the uint-backed enum as eight hex digits, e.g. RESULT_COMMUNICATIONERROR
            // gives "RaldeRioAPIWrapError 0x0000000B (11) : " followed by its description.
            description = $"RaldeRioAPIWrapError 0x{error.ToString("X")} ({(uint)error}) : {description}";
            errorCode = error;
            // The log entry uses a separate format string from RaldeRioDevice.DecodeString, filled
            // with the enum value and its description, so it need not match the stored
            // description.
            Logger.Write(Logger.GetSource(), Logger.ErrorLevel, string.Format(RaldeRioDevice.DecodeString(59167411,1,8,31), error, ConversionHelpers.GetDescription(error)));
        }
        internal RaldeRioAPIWrapException(uint error)
        {
            RaldeRioAPIWrapError e;
            // Casting any uint to the enum succeeds, so this check alone decides whether the value
            // names a member; a value such as 19, between the two ranges, names none and is
            // replaced.
            if (!EnumExtensions.IsDefined(e = (RaldeRioAPIWrapError)error))
            {
                e = RaldeRioAPIWrapError.ERR_LIBRARY_UNSUPPORTED_RETURN;
            }
            
            description = ConversionHelpers.GetDescription(e);
            // For example, ERR_LIBRARY_NOT_LOADED becomes "RaldeRioAPIWrapError 0x00FFFF03
            // (16776963) : " plus its description.
            description = $"RaldeRioAPIWrapError 0x{e.ToString("X")} ({(uint)e}) : {description}";
            errorCode = e;
            Logger.Write(Logger.GetSource(), Logger.ErrorLevel, string.Format(RaldeRioDevice.DecodeString(59167421,5,6,4), e, ConversionHelpers.GetDescription(e)));
        }
        internal RaldeRioAPIWrapException(RaldeRioAPIWrapError error,string message)
        {
            // Appends the description and member name to the caller's message without a hex
            // prefix, e.g. "Open failed" with RESULT_OPENDEVICEERROR gives "Open
            // failed(<description>(RESULT_OPENDEVICEERROR))"; the message is not passed to the
            // base class.
            description = $"{message}({ConversionHelpers.GetDescription(error)}({error}))";
            errorCode = error;
            Logger.Write(Logger.GetSource(), Logger.ErrorLevel, string.Format(RaldeRioDevice.DecodeString(59167418,3,1,0), error, ConversionHelpers.GetDescription(error)));
        }
        /// <summary>
        /// Copies only the code and description. The message and inner exception of cpy are not
        /// carried over, and nothing is logged again.
        /// </summary>
        internal RaldeRioAPIWrapException(RaldeRioAPIWrapException cpy)
        {
            description = cpy.ErrorDescription;
            errorCode = cpy.ErrorCode;
        }
    }
}
