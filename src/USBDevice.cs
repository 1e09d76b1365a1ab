/*
 * Holds one USB device's identity (vendor id, product id, serial number, printer name, interface
 * type) and converts it to and from DeviceInterop.UsbDeviceData snapshots. VID, PID and
 * SerialNumber are kept in a shared DeviceData instance, while the name and interface type are
 * kept in fields. The static helpers each forward a single call to the framework or to COMPort.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using App.Printing;

namespace Custom.RaldeRioAPI
{
    public class USBDevice
    {
        public enum UsbInterfaceType : byte
        {
            USB_INT_PRINTER = 0,
        };

        /// <summary>
        /// VID, PID and SerialNumber read and write only through this instance, so replacing it
        /// would reset all three values together.
        /// </summary>
        COMPort.ConversionHelper.DeviceData deviceData = new COMPort.ConversionHelper.DeviceData();

        public short VID
        {
            internal set { deviceData.VendorId = value; }
            get { return deviceData.VendorId; }
        }
        public short PID
        {
            set { deviceData.ProductId = value; }
            get { return deviceData.ProductId; }
        }
        public string SerialNumber
        {
            set { deviceData.SerialNumber = value; }
            get { return deviceData.SerialNumber; }
        }
        public string PrinterName
        {
            internal set { printerName = value; }
            get { return printerName; }
        }

        string printerName;
        UsbInterfaceType interfaceType;
        public UsbInterfaceType IntType
        {
            set { interfaceType = value; }
            get { return interfaceType; }
        }
        public USBDevice()
        {
            // A default device has vendor id 0xDD4, product id zero, no serial or name, and the
            // printer interface type.
            VID = 0xDD4;
            PID = 0;
            SerialNumber = null;
            PrinterName = null;
            IntType = UsbInterfaceType.USB_INT_PRINTER;
        }
        /// <summary>
        /// Assigning through the property setters routes the ids and serial into deviceData rather
        /// than into separate fields.
        /// </summary>
        internal USBDevice(DeviceInterop.UsbDeviceData data)
        {
            VID = data.VendorId;
            PID = data.ProductId;
            SerialNumber = data.SerialNumber;
            PrinterName = data.ProductName;
            IntType = data.InterfaceType;
        }
        /// <summary>
        /// Builds the inverse of the snapshot constructor, so a round trip keeps all five values.
        /// </summary>
        internal DeviceInterop.UsbDeviceData ToSnapshot()
        {
            DeviceInterop.UsbDeviceData snapshot = new DeviceInterop.UsbDeviceData();
            snapshot.VendorId = VID; snapshot.ProductId = PID; snapshot.SerialNumber = SerialNumber; snapshot.ProductName = PrinterName; snapshot.InterfaceType = IntType;
            return snapshot;
        }
        public override string ToString()
        {
            // Hex formatting of a short prints a negative id at its 16-bit width, for example -1
            // becomes FFFF. A null serial or name prints as empty text.
            return "VID = " + VID.ToString("X") + "\r\n" +
                "PID = " + PID.ToString("X") + "\r\n" +
                "Serial Number = " + SerialNumber + "\r\n" +
                "Printer Name = " + PrinterName + "\r\n" +
                "Interface Type = " + IntType; 
        }

        [System.Security.SecuritySafeCritical]
        internal static string JoinArguments(object[] args, short key1, short key2)
        {
            // Null elements of args are joined as empty strings.
            return string.Concat(args);
        }

        [System.Security.SecuritySafeCritical]
        internal static Type GetObjectType<T>(T value, int key1, int key2)
        {
            return ((object)value).GetType();
        }

        [System.Security.SecuritySafeCritical]
        internal static FieldInfo GetFieldInfo<TType, TName>(TType type, TName name, char key1, short key2)
            where TType : Type
            where TName : class
        {
            // Without binding flags, GetField finds only public fields and returns null when no
            // match exists.
            return type.GetField((string)(object)name);
        }

        [System.Security.SecuritySafeCritical]
        internal static object ParseEnum<TType, TValue>(TType enumType, TValue value, short key1, short key2)
            where TType : Type
            where TValue : class
        {
            // The match is case-sensitive, and a numeric string is also accepted. An undefined
            // name throws ArgumentException.
            return Enum.Parse(enumType, (string)(object)value);
        }

        [System.Security.SecuritySafeCritical]
        internal static object ReadRegistryValue<TDefault, TKey, TName>(TKey keyName, TName valueName, TDefault defaultValue, char key1, char key2)
            where TKey : class
            where TName : class
        {
            // Returns null when the key is missing, and defaultValue when only the value name is
            // missing.
            return Registry.GetValue((string)(object)keyName, (string)(object)valueName, (object)defaultValue);
        }

        [System.Security.SecuritySafeCritical]
        internal static string GetSpecialFolderPath(Environment.SpecialFolder folder, int key1, int key2)
        {
            return Environment.GetFolderPath(folder);
        }

        [System.Security.SecuritySafeCritical]
        internal static DirectoryInfo EnsureDirectory<T>(T path, int key1, char key2) where T : class
        {
            // An already existing directory is returned without error.
            return Directory.CreateDirectory((string)(object)path);
        }

        [System.Security.SecuritySafeCritical]
        internal static PixelFormat GetPixelFormat<T>(T image, int key1, int key2) where T : Image
        {
            return image.PixelFormat;
        }

        [System.Security.SecuritySafeCritical]
        internal static string FormatString<T>(T format, object[] args, short key1, int key2) where T : class
        {
            // A placeholder index at or beyond args.Length throws FormatException.
            return string.Format((string)(object)format, args);
        }

        [System.Security.SecuritySafeCritical]
        internal static Type GetExceptionType<T>(T exception, short key1, short key2) where T : Exception
        {
            return exception.GetType();
        }

        [System.Security.SecuritySafeCritical]
        internal static void FreeHandle(ref GCHandle handle, short key1, int key2)
        {
            // The handle is passed by ref so that Free acts on the caller's own struct rather than
            // on a copy.
            handle.Free();
        }

        [System.Security.SecuritySafeCritical]
        internal static IntPtr AddOffset(IntPtr pointer, int offset, int key1, char key2)
        {
            // The offset is in bytes, for example 0x1000 plus 16 gives 0x1010.
            return IntPtr.Add(pointer, offset);
        }

        [System.Security.SecuritySafeCritical]
        internal static string DecodeString(string value, int key, object owner, int offset)
        {
            // The lookup index is key minus offset, for example key 10 with offset 3 looks up
            // entry 7.
            return COMPort.LookUp(key - offset);
        }
    }
}
