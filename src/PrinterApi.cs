/*
 * Wraps a native printer library in managed methods that each marshal their arguments, invoke one
 * resolved function pointer and return the native uint result unchanged. Wherever the code checks
 * that result, it treats 0 as success. The constructor resolves an export from the library named
 * by LibraryName into each static delegate field, so an instance must exist before any other
 * method is called. Strings go out as pinned UTF-16 buffers ending in a two-byte terminator, and
 * structures are copied into HGlobal memory; both are released once the native call returns.
 * Enumeration runs in two passes: the first call gets a count, the second fills a block of that
 * size.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Custom.RaldeRioAPI;

namespace App.Printing
{
    /// <summary>
    /// Holds no per-instance state; all delegates sit in static fields, so every instance shares
    /// whatever the most recent constructor call loaded.
    /// </summary>
    internal sealed class PrinterApi
    {
        /// <summary>
        /// Each of these fields is null until a constructor runs; invoking a wrapper before that
        /// throws a NullReferenceException from the delegate call.
        /// </summary>
        private static ByteIntPtrCall initLibraryCall;
        private static NoArgCall deInitLibraryCall;
        private static UintCall closeDeviceCall;
        private static NoArgUintCall lastErrorCall;
        private static IntPtrCall apiVersionCall;
        private static UintRefShortCall productIdCall;
        private static UintIntPtrCall firmwareVersionCall;
        private static UintIntPtrCallB deviceModelCall;
        private static UintRefByteCall portTypeCall;
        private static UintRefUintCall printAvailableCall;
        private static UintRefUintCallE printerResolutionCall;
        private static UintRefUintCallB getPrintWidthCall;
        private static UintPairCall setPrintWidthCall;
        private static UintRefUintCallC getReadTimeoutCall;
        private static UintPairCallC setReadTimeoutCall;
        private static UintRefUintCallD getWriteTimeoutCall;
        private static UintPairCallB setWriteTimeoutCall;
        private static UintSingleCallB clearReadBufferCall;
        private static UintSingleCall clearWriteBufferCall;
        /// <summary>
        /// Takes the device id, a buffer pointer, the buffer capacity in bytes and a ref count that
        /// the native side fills with the bytes actually read.
        /// </summary>
        private static UintBufferCall readBufferCall;
        /// <summary>
        /// Takes the device id, a data pointer, the data length and a ref count of bytes written,
        /// mirroring the read delegate's layout.
        /// </summary>
        private static UintIntPtrUintRefCall writeBufferCall;
        private static UintPairCallE feedCall;
        private static UintByteCall cutCall;
        private static UintByteCallB ejectCall;
        private static UintByteUintCall ejectWithTimeCall;
        private static UintPairCallF presentCall;
        private static UintByteCallC alignCall;
        private static UintByteUintPairCall cashDrawerCall;
        private static UintRefUintCallF printerIsReadyCall;
        /// <summary>
        /// Receives the status word by ref and a pointer to an unmanaged CounterBlock copy that the
        /// native side may update.
        /// </summary>
        private static UintRefUintIntPtrCall fullStatusCall;
        private static UintIntPtrUintCall printTextCall;
        private static UintIntPtrPairUintCall printTextWithFontCall;
        private static UintPairCallD setBoolCall;
        private static UintByteByteCall imageModeCall;
        private static UintPairCallG pageModeToRollCall;
        private static UintPairCallH setTopMarginCall;
        private static UintRefUintCallG getTopMarginCall;
        private static UintIntPtrPairCallB printImageFromPathCall;
        private static UintByteIntPtrCall rawImageCall;
        private static UintIntPtrPairCall2 printBarcodeCall;
        private static UintIntPtrUintIntPtrCall printBarcodeBytesCall;
        private static UintIntPtrPairCallC reservedCall;
        private static UintIntPtrRefUintCall getVariableCall;
        private static UintIntPtrPairCall reservedCallB;
        private static UintIntPtrRefCall setVariableCall;
        /// <summary>
        /// Takes a target string pointer, a data pointer with its length, and an options string
        /// pointer; it needs no device id.
        /// </summary>
        private static IntPtrBufferCall sendDataCall;
        private static IntPtrTripleCall sendTextCall;
        /// <summary>
        /// Enumeration delegates are called twice per listing, first with a null pointer to learn
        /// the count and then with an allocated block.
        /// </summary>
        private static IntPtrRefUintCallB enumInstalledPrintersCall;
        private static IntPtrRefUintCallD openInstalledPrinterCall;
        private static IntPtrRefUintCall enumUsbDevicesCall;
        private static ShortPairCall openUsbByIdCall;
        private static IntPtrRefUintCallC openUsbCall;
        private static IntPtrRefUintUintCall enumEthDevicesCall;
        private static IntPtrUintRefCall openEthCall;
        private static IntPtrRefUintCall2 openEthDeviceCall;
        private static IntPtrRefUintCall3 enumComPortsCall;
        private static IntPtrRefUintCall5 openComCall;
        private static IntPtrRefUintCall4 openComPortCall;

        /// <summary>
        /// Imports RtlZeroMemory under the name ZeroMemory; it writes length zero bytes starting at
        /// destination.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory")]
        private static extern void ZeroMemory(IntPtr destination, int length);

        /// <summary>
        /// Binds every export by name through NativeMethods.GetDelegate and casts the result to the
        /// matching delegate type. Each signature must match its native export exactly, or calls
        /// will corrupt arguments or the stack.
        /// </summary>
        internal PrinterApi()
        {
            // The export name comes from the DecodeString call in the second argument. LibraryName
            // is already set here because static field initializers run before the first instance
            // constructor, even though that field is declared last.
            initLibraryCall = (ByteIntPtrCall)NativeMethods.GetDelegate<ByteIntPtrCall>(LibraryName, COMPort.DecodeString(typeof(UintIntPtrPairCall2), 1215258911, null, 8));
            deInitLibraryCall = (NoArgCall)NativeMethods.GetDelegate<NoArgCall>(LibraryName, COMPort.Decoder.DecodeString(1269567327, 5, typeof(DeviceInterop.FontSettingsData), 1));
            closeDeviceCall = (UintCall)NativeMethods.GetDelegate<UintCall>(LibraryName, RaldeRioDevice.DecodeString(59167283, 25, 8, 0));
            lastErrorCall = (NoArgUintCall)NativeMethods.GetDelegate<NoArgUintCall>(LibraryName, COMPort.DecodeString(1394000901, 4, null, 20));
            apiVersionCall = (IntPtrCall)NativeMethods.GetDelegate<IntPtrCall>(LibraryName, USBDevice.DecodeString(null, 1375503057, null, 4));
            productIdCall = (UintRefShortCall)NativeMethods.GetDelegate<UintRefShortCall>(LibraryName, COMPort.Decoder.DecodeString(typeof(UintBufferCall), 5, 367721072));
            firmwareVersionCall = (UintIntPtrCall)NativeMethods.GetDelegate<UintIntPtrCall>(LibraryName, COMPort.DecodeString(typeof(InteropConstants), 1215258969, null, 1));
            deviceModelCall = (UintIntPtrCallB)NativeMethods.GetDelegate<UintIntPtrCallB>(LibraryName, COMPort.Decoder.DecodeString(1269567274, 0, typeof(DeviceInterop.BarcodeSettingsData), 0));
            portTypeCall = (UintRefByteCall)NativeMethods.GetDelegate<UintRefByteCall>(LibraryName, RaldeRioDevice.DecodeString(59167337, 26, 3, 19));
            printAvailableCall = (UintRefUintCall)NativeMethods.GetDelegate<UintRefUintCall>(LibraryName, COMPort.DecodeString(1394000918, 5, null, 24));
            printerResolutionCall = (UintRefUintCallE)NativeMethods.GetDelegate<UintRefUintCallE>(LibraryName, USBDevice.DecodeString(null, 1375503043, null, 6));
            getPrintWidthCall = (UintRefUintCallB)NativeMethods.GetDelegate<UintRefUintCallB>(LibraryName, COMPort.Decoder.DecodeString(typeof(NamedPrinterSettings), 2, 367721348));
            setPrintWidthCall = (UintPairCall)NativeMethods.GetDelegate<UintPairCall>(LibraryName, COMPort.DecodeString(typeof(IntPtrRefUintCall), 1215259003, null, 8));
            getReadTimeoutCall = (UintRefUintCallC)NativeMethods.GetDelegate<UintRefUintCallC>(LibraryName, COMPort.Decoder.DecodeString(1269567282, 7, typeof(UintRefUintCallG), 0));
            setReadTimeoutCall = (UintPairCallC)NativeMethods.GetDelegate<UintPairCallC>(LibraryName, RaldeRioDevice.DecodeString(59167382, 15, 0, 25));
            getWriteTimeoutCall = (UintRefUintCallD)NativeMethods.GetDelegate<UintRefUintCallD>(LibraryName, COMPort.DecodeString(1394001888, 8, null, 15));
            setWriteTimeoutCall = (UintPairCallB)NativeMethods.GetDelegate<UintPairCallB>(LibraryName, USBDevice.DecodeString(null, 1375502993, null, 8));
            clearReadBufferCall = (UintSingleCallB)NativeMethods.GetDelegate<UintSingleCallB>(LibraryName, COMPort.Decoder.DecodeString(typeof(DeviceInterop.UsbDeviceData), 4, 367721388));
            clearWriteBufferCall = (UintSingleCall)NativeMethods.GetDelegate<UintSingleCall>(LibraryName, COMPort.DecodeString(typeof(DeviceInterop.RecordData), 1215259010, null, 6));
            readBufferCall = (UintBufferCall)NativeMethods.GetDelegate<UintBufferCall>(LibraryName, COMPort.Decoder.DecodeString(1269567445, 5, typeof(USBDevice.UsbInterfaceType), 11));
            writeBufferCall = (UintIntPtrUintRefCall)NativeMethods.GetDelegate<UintIntPtrUintRefCall>(LibraryName, RaldeRioDevice.DecodeString(59167400, 5, 5, 28));
            feedCall = (UintPairCallE)NativeMethods.GetDelegate<UintPairCallE>(LibraryName, COMPort.DecodeString(1394001872, 0, null, 17));
            cutCall = (UintByteCall)NativeMethods.GetDelegate<UintByteCall>(LibraryName, USBDevice.DecodeString(null, 1375503021, null, 7));
            ejectCall = (UintByteCallB)NativeMethods.GetDelegate<UintByteCallB>(LibraryName, COMPort.Decoder.DecodeString(typeof(PrintFontSettings.FontJustification), 1, 367721415));
            ejectWithTimeCall = (UintByteUintCall)NativeMethods.GetDelegate<UintByteUintCall>(LibraryName, COMPort.DecodeString(typeof(UintSingleCallB), 1215259032, null, 5));
            presentCall = (UintPairCallF)NativeMethods.GetDelegate<UintPairCallF>(LibraryName, COMPort.Decoder.DecodeString(1269567405, 8, typeof(UintByteCall), 11));
            alignCall = (UintByteCallC)NativeMethods.GetDelegate<UintByteCallC>(LibraryName, RaldeRioDevice.DecodeString(59167450, 12, 7, 10));
            cashDrawerCall = (UintByteUintPairCall)NativeMethods.GetDelegate<UintByteUintPairCall>(LibraryName, COMPort.DecodeString(1394001873, 8, null, 7));
            printerIsReadyCall = (UintRefUintCallF)NativeMethods.GetDelegate<UintRefUintCallF>(LibraryName, USBDevice.DecodeString(null, 1375503009, null, 1));
            fullStatusCall = (UintRefUintIntPtrCall)NativeMethods.GetDelegate<UintRefUintIntPtrCall>(LibraryName, COMPort.Decoder.DecodeString(typeof(IntPtrRefUintUintCall), 0, 367721422));
            printTextCall = (UintIntPtrUintCall)NativeMethods.GetDelegate<UintIntPtrUintCall>(LibraryName, COMPort.DecodeString(typeof(ByteIntPtrCall), 1215259050, null, 4));
            printTextWithFontCall = (UintIntPtrPairUintCall)NativeMethods.GetDelegate<UintIntPtrPairUintCall>(LibraryName, COMPort.Decoder.DecodeString(1269567370, 4, typeof(NoArgCall), 7));
            setBoolCall = (UintPairCallD)NativeMethods.GetDelegate<UintPairCallD>(LibraryName, RaldeRioDevice.DecodeString(59167485, 4, 0, 11));
            imageModeCall = (UintByteByteCall)NativeMethods.GetDelegate<UintByteByteCall>(LibraryName, COMPort.DecodeString(1394001838, 6, null, 5));
            pageModeToRollCall = (UintPairCallG)NativeMethods.GetDelegate<UintPairCallG>(LibraryName, USBDevice.DecodeString(null, 1375502897, null, 0));
            printImageFromPathCall = (UintIntPtrPairCallB)NativeMethods.GetDelegate<UintIntPtrPairCallB>(LibraryName, COMPort.Decoder.DecodeString(typeof(COMPort.Com_Settings_FlowControl), 5, 367721258));
            rawImageCall = (UintByteIntPtrCall)NativeMethods.GetDelegate<UintByteIntPtrCall>(LibraryName, COMPort.DecodeString(typeof(RaldeRioAPIWrapException), 1215259114, null, 1));
            setTopMarginCall = (UintPairCallH)NativeMethods.GetDelegate<UintPairCallH>(LibraryName, COMPort.Decoder.DecodeString(1269566520, 7, typeof(EnumExtensions), 0));
            getTopMarginCall = (UintRefUintCallG)NativeMethods.GetDelegate<UintRefUintCallG>(LibraryName, RaldeRioDevice.DecodeString(59167010, 9, 8, 6));
            printBarcodeCall = (UintIntPtrPairCall2)NativeMethods.GetDelegate<UintIntPtrPairCall2>(LibraryName, COMPort.DecodeString(1394001766, 3, null, 5));
            printBarcodeBytesCall = (UintIntPtrUintIntPtrCall)NativeMethods.GetDelegate<UintIntPtrUintIntPtrCall>(LibraryName, USBDevice.DecodeString(null, 1375502882, null, 7));
            reservedCall = (UintIntPtrPairCallC)NativeMethods.GetDelegate<UintIntPtrPairCallC>(LibraryName, COMPort.Decoder.DecodeString(typeof(NamedPrinterSettings), 5, 367721308));
            getVariableCall = (UintIntPtrRefUintCall)NativeMethods.GetDelegate<UintIntPtrRefUintCall>(LibraryName, COMPort.Decoder.DecodeString(typeof(RaldeRioAPIWrapException), 1, 367721304));
            reservedCallB = (UintIntPtrPairCall)NativeMethods.GetDelegate<UintIntPtrPairCall>(LibraryName, COMPort.Decoder.DecodeString(1269566475, 3, typeof(DeviceInterop.DocumentInfoData), 7));
            setVariableCall = (UintIntPtrRefCall)NativeMethods.GetDelegate<UintIntPtrRefCall>(LibraryName, COMPort.Decoder.DecodeString(1269566475, 3, typeof(USBDevice), 1));
            sendDataCall = (IntPtrBufferCall)NativeMethods.GetDelegate<IntPtrBufferCall>(LibraryName, COMPort.DecodeString(1394001746, 0, null, 0));
            sendTextCall = (IntPtrTripleCall)NativeMethods.GetDelegate<IntPtrTripleCall>(LibraryName, USBDevice.DecodeString(null, 1375502795, null, 3));
            enumInstalledPrintersCall = (IntPtrRefUintCallB)NativeMethods.GetDelegate<IntPtrRefUintCallB>(LibraryName, COMPort.Decoder.DecodeString(typeof(COMPort.Com_Settings_StopBits), 7, 367721336));
            openInstalledPrinterCall = (IntPtrRefUintCallD)NativeMethods.GetDelegate<IntPtrRefUintCallD>(LibraryName, COMPort.DecodeString(typeof(COMPort), 1215259132, null, 7));
            enumUsbDevicesCall = (IntPtrRefUintCall)NativeMethods.GetDelegate<IntPtrRefUintCall>(LibraryName, COMPort.Decoder.DecodeString(1269566494, 4, typeof(PrintImageSettings), 2));
            openUsbByIdCall = (ShortPairCall)NativeMethods.GetDelegate<ShortPairCall>(LibraryName, RaldeRioDevice.DecodeString(59167052, 22, 8, 21));
            openUsbCall = (IntPtrRefUintCallC)NativeMethods.GetDelegate<IntPtrRefUintCallC>(LibraryName, COMPort.DecodeString(1394001711, 5, null, 7));
            enumEthDevicesCall = (IntPtrRefUintUintCall)NativeMethods.GetDelegate<IntPtrRefUintUintCall>(LibraryName, USBDevice.DecodeString(null, 1375502835, null, 3));
            openEthCall = (IntPtrUintRefCall)NativeMethods.GetDelegate<IntPtrUintRefCall>(LibraryName, COMPort.Decoder.DecodeString(typeof(NoArgCall), 0, 367720599));
            openEthDeviceCall = (IntPtrRefUintCall2)NativeMethods.GetDelegate<IntPtrRefUintCall2>(LibraryName, COMPort.DecodeString(typeof(DeviceInterop.ComSettingsData), 1215259170, null, 1));
            enumComPortsCall = (IntPtrRefUintCall3)NativeMethods.GetDelegate<IntPtrRefUintCall3>(LibraryName, COMPort.Decoder.DecodeString(1269566704, 3, typeof(COMPort.Com_Settings_Baudrate), 15));
            openComCall = (IntPtrRefUintCall5)NativeMethods.GetDelegate<IntPtrRefUintCall5>(LibraryName, RaldeRioDevice.DecodeString(59167078, 17, 5, 22));
            openComPortCall = (IntPtrRefUintCall4)NativeMethods.GetDelegate<IntPtrRefUintCall4>(LibraryName, COMPort.DecodeString(1394001647, 7, null, 31));
        }

        /// <summary>
        /// Starts the native library with a log verbosity and an optional log file path. A null or
        /// empty path is sent as IntPtr.Zero rather than as an empty string.
        /// </summary>
        public uint InitLibrary(RaldeRioAPIWrap.CcwLogVerbosity level, string logPath)
        {
            // Left as the default handle when no path is given; the matching Free is guarded so
            // that this unallocated handle is never released.
            GCHandle handle = default(GCHandle);
            IntPtr pathPtr = IntPtr.Zero;
            List<byte> buffer = new List<byte>();
            if (!string.IsNullOrEmpty(logPath))
            {
                // UTF-16 bytes plus two zero bytes form one wide null terminator; for example "ab"
                // becomes 4 bytes of characters and 6 bytes in all.
                buffer.AddRange(Encoding.Unicode.GetBytes(logPath));
                buffer.Add(0);
                buffer.Add(0);
                // Pinning keeps the garbage collector from moving the array while the native side
                // reads it through the raw address.
                handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
                pathPtr = handle.AddrOfPinnedObject();
            }
            // The verbosity enum is narrowed to a byte to match the native parameter, so only
            // values that fit in a byte pass through intact.
            uint result = initLibraryCall.Invoke((byte)level, pathPtr);
            // Tests pathPtr instead of the handle, because pathPtr is non-zero only when the
            // handle was actually allocated above.
            if (pathPtr != IntPtr.Zero)
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// Releases the library as a whole; it returns only the native code, and the delegates stay
        /// bound afterwards.
        /// </summary>
        public uint DeInitLibrary()
        {
            return deInitLibraryCall.Invoke();
        }

        /// <summary>
        /// Closes one device by its id and passes the native status code straight back to the
        /// caller.
        /// </summary>
        public uint CloseDevice(uint deviceId)
        {
            return closeDeviceCall.Invoke(deviceId);
        }

        /// <summary>
        /// Reads the native side's last error code; it takes no device id.
        /// </summary>
        public uint GetLastError()
        {
            return lastErrorCall.Invoke();
        }

        /// <summary>
        /// Fetches the library version text into a 256-byte buffer. Unlike the firmware and model
        /// getters, it decodes and assigns name even when the native result is non-zero.
        /// </summary>
        public uint GetAPIVersion(out string name)
        {
            // 256 bytes hold 128 UTF-16 code units, including the terminator the native side
            // writes.
            uint size = 256u;
            GCHandle handle = GCHandle.Alloc(new byte[(int)size], GCHandleType.Pinned);
            IntPtr bufferPtr = handle.AddrOfPinnedObject();
            uint result = apiVersionCall.Invoke(bufferPtr);
            byte[] bytes = new byte[(int)size];
            // Copies the pinned native-filled bytes into a separate managed array before decoding;
            // the pinned handle must still be held at this point.
            Marshal.Copy(bufferPtr, bytes, 0, (int)size);
            name = Encoding.Unicode.GetString(bytes);
            // Decoding all 256 bytes yields trailing zero characters, so the text is cut at the
            // first null. For example, "v2\0\0…" becomes "v2"; a buffer with no null keeps all 128
            // characters.
            if (name.IndexOf('\0') >= 0)
            {
                name = name.Remove(name.IndexOf('\0'));
            }
            // Freed only after the copy, because unpinning earlier would let the array move under
            // the still-active pointer.
            handle.Free();
            return result;
        }

        /// <summary>
        /// Passes the caller's short by ref so the native side writes the product id into it
        /// directly; the result is not checked here.
        /// </summary>
        public uint GetProductId(uint deviceId, ref short value)
        {
            return productIdCall.Invoke(deviceId, ref value);
        }

        /// <summary>
        /// Returns the device firmware text through the same 256-byte UTF-16 buffer scheme as
        /// GetAPIVersion.
        /// </summary>
        public uint GetFirmwareVersion(uint deviceId, out string value)
        {
            // Sets a default before the call, so a failing native result still leaves a defined
            // out value.
            value = COMPort.Decoder.DecodeString(1269567081, 0, typeof(COMPort.Com_Settings_StopBits), 11);
            uint size = 256u;
            GCHandle handle = GCHandle.Alloc(new byte[(int)size], GCHandleType.Pinned);
            IntPtr bufferPtr = handle.AddrOfPinnedObject();
            uint result = firmwareVersionCall.Invoke(deviceId, bufferPtr);
            // The buffer is decoded only on a zero result; otherwise the default from above is
            // returned with the error code.
            if (result == 0u)
            {
                byte[] bytes = new byte[(int)size];
                Marshal.Copy(bufferPtr, bytes, 0, (int)size);
                value = Encoding.Unicode.GetString(bytes);
                if (value.IndexOf('\0') >= 0)
                {
                    value = value.Remove(value.IndexOf('\0'));
                }
            }
            handle.Free();
            return result;
        }

        /// <summary>
        /// Same fixed-buffer pattern as GetFirmwareVersion, using the device model export and its
        /// own default text.
        /// </summary>
        public uint GetDeviceModel(uint deviceId, out string value)
        {
            value = COMPort.Decoder.DecodeString(1269567084, 5, typeof(DeviceInterop.UsbDeviceData), 14);
            uint size = 256u;
            GCHandle handle = GCHandle.Alloc(new byte[(int)size], GCHandleType.Pinned);
            IntPtr bufferPtr = handle.AddrOfPinnedObject();
            uint result = deviceModelCall.Invoke(deviceId, bufferPtr);
            if (result == 0u)
            {
                byte[] bytes = new byte[(int)size];
                Marshal.Copy(bufferPtr, bytes, 0, (int)size);
                value = Encoding.Unicode.GetString(bytes);
                if (value.IndexOf('\0') >= 0)
                {
                    value = value.Remove(value.IndexOf('\0'));
                }
            }
            handle.Free();
            return result;
        }

        /// <summary>
        /// Reads the port type as a raw byte and maps it onto the CommunicationPortType enum.
        /// </summary>
        public uint GetPortType(uint deviceId, ref RaldeRioDevice.CommunicationPortType portType)
        {
            byte raw = 0;
            uint result = portTypeCall.Invoke(deviceId, ref raw);
            // The cast runs whatever the result, and without a range check, so a failed call
            // yields the enum value for 0 unless the native side wrote something else.
            portType = (RaldeRioDevice.CommunicationPortType)raw;
            return result;
        }

        /// <summary>
        /// The native side reports availability as a uint; it is converted to bool only on success,
        /// so on failure the caller's value stays as it was.
        /// </summary>
        public uint GetPrintAvailable(uint deviceId, ref bool available)
        {
            uint raw = 0u;
            uint result = printAvailableCall.Invoke(deviceId, ref raw);
            if (result == 0u)
            {
                available = ConversionHelpers.UIntToBool(raw);
            }
            return result;
        }

        /// <summary>
        /// This and the following getters pass the caller's variable straight through by ref and do
        /// not check the result, so callers must test the return code before trusting the value.
        /// </summary>
        public uint GetPrinterResolution(uint deviceId, ref uint dpi)
        {
            return printerResolutionCall.Invoke(deviceId, ref dpi);
        }

        public uint GetPrintWidth(uint deviceId, ref uint width)
        {
            return getPrintWidthCall.Invoke(deviceId, ref width);
        }

        /// <summary>
        /// Passes the width through unchanged; any range checking is left to the native side.
        /// </summary>
        public uint SetPrintWidth(uint deviceId, uint width)
        {
            return setPrintWidthCall.Invoke(deviceId, width);
        }

        public uint GetReadTimeout(uint deviceId, ref uint timeout)
        {
            return getReadTimeoutCall.Invoke(deviceId, ref timeout);
        }

        /// <summary>
        /// Sets the read timeout; the value is passed through in whatever unit the native export
        /// expects.
        /// </summary>
        public uint SetReadTimeout(uint deviceId, uint timeout)
        {
            return setReadTimeoutCall.Invoke(deviceId, timeout);
        }

        public uint GetWriteTimeout(uint deviceId, ref uint timeout)
        {
            return getWriteTimeoutCall.Invoke(deviceId, ref timeout);
        }

        /// <summary>
        /// Sets the write timeout and pairs with GetWriteTimeout above.
        /// </summary>
        public uint SetWriteTimeout(uint deviceId, uint timeout)
        {
            return setWriteTimeoutCall.Invoke(deviceId, timeout);
        }

        /// <summary>
        /// Clears pending input for the device; ClearWriteBuffer below does the same for output
        /// through a separate export.
        /// </summary>
        public uint ClearReadBuffer(uint deviceId)
        {
            return clearReadBufferCall.Invoke(deviceId);
        }

        public uint ClearWriteBuffer(uint deviceId)
        {
            return clearWriteBufferCall.Invoke(deviceId);
        }

        /// <summary>
        /// Reads up to 10240 bytes from the device into a pinned scratch buffer, then hands back a
        /// new array trimmed to the count the native side reports.
        /// </summary>
        public uint ReadBufferValue(uint deviceId, ref byte[] data)
        {
            uint received = 0u;
            // Fixed capacity passed to the native side; it is expected to report at most this many
            // bytes in received.
            uint size = 10240u;
            byte[] buffer = new byte[(int)size];
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr bufferPtr = handle.AddrOfPinnedObject();
            uint result = readBufferCall.Invoke(deviceId, bufferPtr, size, ref received);
            if (result == 0u)
            {
                // data is replaced only on success, and by an array sized to received; for
                // example, 37 bytes read gives a 37-byte array, and 0 gives an empty array rather
                // than null.
                data = new byte[(int)received];
                // Skips the copy for an empty read; the empty array allocated above is still
                // returned.
                if (received > 0u)
                {
                    Array.Copy(buffer, 0L, data, 0L, (long)received);
                }
            }
            handle.Free();
            return result;
        }

        /// <summary>
        /// Sends the caller's whole array; the native side reports through written how many bytes
        /// it accepted.
        /// </summary>
        public uint WriteBufferValue(uint deviceId, byte[] data, ref uint written)
        {
            uint length = (uint)data.Length;
            // The caller's array is pinned in place rather than copied, so its contents must not
            // change during the call.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr dataPtr = handle.AddrOfPinnedObject();
            uint result = writeBufferCall.Invoke(deviceId, dataPtr, length, ref written);
            handle.Free();
            return result;
        }

        /// <summary>
        /// Feeds paper by the given count, passed through unchanged.
        /// </summary>
        public uint Feed(uint deviceId, uint lines)
        {
            return feedCall.Invoke(deviceId, lines);
        }

        /// <summary>
        /// This and the following paper-handling methods narrow their enum argument to a byte
        /// before the native call.
        /// </summary>
        public uint CutPaper(uint deviceId, RaldeRioDevice.CutType cutType)
        {
            return cutCall.Invoke(deviceId, (byte)cutType);
        }

        public uint Eject(uint deviceId, RaldeRioDevice.EjectType ejectType)
        {
            return ejectCall.Invoke(deviceId, (byte)ejectType);
        }

        /// <summary>
        /// Like Eject but also passes a time value, in the unit the native export expects.
        /// </summary>
        public uint EjectWithTimeout(uint deviceId, RaldeRioDevice.EjectType ejectType, uint time)
        {
            return ejectWithTimeCall.Invoke(deviceId, (byte)ejectType, time);
        }

        /// <summary>
        /// Presents paper by a distance that the parameter name gives in millimetres.
        /// </summary>
        public uint Present(uint deviceId, uint millimetres)
        {
            return presentCall.Invoke(deviceId, millimetres);
        }

        public uint AlignPaper(uint deviceId, RaldeRioDevice.PaperAlignType alignType)
        {
            return alignCall.Invoke(deviceId, (byte)alignType);
        }

        /// <summary>
        /// Narrows the drawer type to a byte and passes the on and off times unchanged.
        /// </summary>
        public uint OpenCashDrawer(uint deviceId, RaldeRioDevice.CashDrawerType drawerType, uint onTime, uint offTime)
        {
            return cashDrawerCall.Invoke(deviceId, (byte)drawerType, onTime, offTime);
        }

        /// <summary>
        /// Same uint-to-bool pattern as GetPrintAvailable: ready is written only when the call
        /// succeeds.
        /// </summary>
        public uint PrinterIsReady(uint deviceId, ref bool ready)
        {
            uint raw = 0u;
            uint result = printerIsReadyCall.Invoke(deviceId, ref raw);
            if (result == 0u)
            {
                ready = ConversionHelpers.UIntToBool(raw);
            }
            return result;
        }

        /// <summary>
        /// Returns a status word directly and a counters structure by marshalling it through
        /// unmanaged memory in both directions.
        /// </summary>
        public uint GetPrinterFullStatus(uint deviceId, ref uint status, ref DeviceInterop.CounterBlock counters)
        {
            // Allocates exactly the marshalled size of CounterBlock, which can differ from its
            // managed size.
            IntPtr structPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInterop.CounterBlock)));
            // Copies the caller's current values in first, so the native side starts from them;
            // fDeleteOld is false because the block is freshly allocated.
            Marshal.StructureToPtr(counters, structPtr, false);
            uint result = fullStatusCall.Invoke(deviceId, ref status, structPtr);
            if (result == 0u)
            {
                // Reads the structure back only on success; after a failure the caller's counters
                // are left untouched.
                counters = (DeviceInterop.CounterBlock)Marshal.PtrToStructure(structPtr, typeof(DeviceInterop.CounterBlock));
            }
            // Freed on both paths; the block is never handed back to the caller.
            Marshal.FreeHGlobal(structPtr);
            return result;
        }

        /// <summary>
        /// Sends text as a null-terminated UTF-16 string together with a flag converted by
        /// ConversionHelpers.BoolToUInt.
        /// </summary>
        public uint PrintText(uint deviceId, string text, bool flag)
        {
            uint rawFlag = ConversionHelpers.BoolToUInt(flag);
            List<byte> buffer = new List<byte>();
            // A null text would throw inside Encoding.GetBytes before any native call is made.
            buffer.AddRange(Encoding.Unicode.GetBytes(text));
            buffer.Add(0);
            buffer.Add(0);
            GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
            IntPtr textPtr = handle.AddrOfPinnedObject();
            uint result = printTextCall.Invoke(deviceId, textPtr, rawFlag);
            handle.Free();
            return result;
        }

        /// <summary>
        /// Like PrintText, but also passes a FontSettingsData copy in HGlobal memory; the font is
        /// input only and is not read back.
        /// </summary>
        public uint PrintTextWithFont(uint deviceId, string text, DeviceInterop.FontSettingsData font, bool flag)
        {
            uint rawFlag = ConversionHelpers.BoolToUInt(flag);
            List<byte> buffer = new List<byte>();
            buffer.AddRange(Encoding.Unicode.GetBytes(text));
            buffer.Add(0);
            buffer.Add(0);
            GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
            IntPtr textPtr = handle.AddrOfPinnedObject();
            // Sized by the marshalled layout of FontSettingsData so the native side sees the field
            // order and packing the struct declares.
            IntPtr fontPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInterop.FontSettingsData)));
            Marshal.StructureToPtr(font, fontPtr, false);
            uint result = printTextWithFontCall.Invoke(deviceId, textPtr, fontPtr, rawFlag);
            // Both the pinned text and the unmanaged font copy are released after the call, since
            // the native side is not given ownership of either.
            handle.Free();
            Marshal.FreeHGlobal(fontPtr);
            return result;
        }

        /// <summary>
        /// Converts the flag with ConversionHelpers.BoolToUInt and passes it to the export bound to
        /// setBoolCall.
        /// </summary>
        public uint SetBoolFlag(uint deviceId, bool flag)
        {
            uint rawFlag = ConversionHelpers.BoolToUInt(flag);
            return setBoolCall.Invoke(deviceId, rawFlag);
        }

        /// <summary>
        /// The image mode enum is narrowed to a byte; the second byte value is passed through
        /// unchanged.
        /// </summary>
        public uint SetImageMode(uint deviceId, PrintImageSettings.ImageGRMode mode, byte value)
        {
            return imageModeCall.Invoke(deviceId, (byte)mode, value);
        }

        /// <summary>
        /// Converts the flag the same way as SetBoolFlag, for the page-mode-to-roll export.
        /// </summary>
        public uint SetPageModeToRoll(uint deviceId, bool flag)
        {
            uint rawFlag = ConversionHelpers.BoolToUInt(flag);
            return pageModeToRollCall.Invoke(deviceId, rawFlag);
        }

        /// <summary>
        /// Sets the graphics top margin and pairs with GetGraphicsTopMargin just below.
        /// </summary>
        public uint SetGraphicsTopMargin(uint deviceId, uint margin)
        {
            return setTopMarginCall.Invoke(deviceId, margin);
        }

        public uint GetGraphicsTopMargin(uint deviceId, ref uint margin)
        {
            return getTopMarginCall.Invoke(deviceId, ref margin);
        }

        /// <summary>
        /// Sends an image file path as UTF-16 plus an ImageSettingsData copy; the file itself is
        /// not opened here.
        /// </summary>
        public uint PrintImageFromPath(uint deviceId, string path, DeviceInterop.ImageSettingsData settings)
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(Encoding.Unicode.GetBytes(path));
            buffer.Add(0);
            buffer.Add(0);
            GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
            IntPtr pathPtr = handle.AddrOfPinnedObject();
            IntPtr settingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInterop.ImageSettingsData)));
            Marshal.StructureToPtr(settings, settingsPtr, false);
            uint result = printImageFromPathCall.Invoke(deviceId, pathPtr, settingsPtr);
            handle.Free();
            Marshal.FreeHGlobal(settingsPtr);
            return result;
        }

        /// <summary>
        /// Sends raw pixel bytes with their bit depth, dimensions and settings. The length is the
        /// array's length, so width, height and depth must match the data the caller provides.
        /// </summary>
        public uint WriteRawImage(uint deviceId, PrintImageSettings.RAWBitDepth depth, byte[] data, uint width, uint height, DeviceInterop.ImageSettingsData settings)
        {
            // Taken from the array itself; a null data array throws here, before anything is
            // pinned or allocated.
            uint length = (uint)data.Length;
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr dataPtr = handle.AddrOfPinnedObject();
            IntPtr settingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInterop.ImageSettingsData)));
            Marshal.StructureToPtr(settings, settingsPtr, false);
            // Argument order must match UintByteIntPtrCall: device, depth byte, data, length,
            // width, height, settings.
            uint result = rawImageCall.Invoke(deviceId, (byte)depth, dataPtr, length, width, height, settingsPtr);
            handle.Free();
            Marshal.FreeHGlobal(settingsPtr);
            return result;
        }

        /// <summary>
        /// Encodes the barcode content as a terminated UTF-16 string; PrintBarcodeBytes below sends
        /// raw bytes with an explicit length instead.
        /// </summary>
        public uint PrintBarcode(uint deviceId, string text, DeviceInterop.BarcodeSettingsData settings)
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(Encoding.Unicode.GetBytes(text));
            buffer.Add(0);
            buffer.Add(0);
            GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
            IntPtr textPtr = handle.AddrOfPinnedObject();
            IntPtr settingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInterop.BarcodeSettingsData)));
            Marshal.StructureToPtr(settings, settingsPtr, false);
            uint result = printBarcodeCall.Invoke(deviceId, textPtr, settingsPtr);
            handle.Free();
            Marshal.FreeHGlobal(settingsPtr);
            return result;
        }

        /// <summary>
        /// Uses no terminator, because the native side gets the byte count directly, so the data
        /// may contain zero bytes.
        /// </summary>
        public uint PrintBarcodeBytes(uint deviceId, byte[] data, DeviceInterop.BarcodeSettingsData settings)
        {
            uint length = (uint)data.Length;
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr dataPtr = handle.AddrOfPinnedObject();
            IntPtr settingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInterop.BarcodeSettingsData)));
            Marshal.StructureToPtr(settings, settingsPtr, false);
            uint result = printBarcodeBytesCall.Invoke(deviceId, dataPtr, length, settingsPtr);
            handle.Free();
            Marshal.FreeHGlobal(settingsPtr);
            return result;
        }

        /// <summary>
        /// Reads one named variable. Only three names are recognised, compared with
        /// culture-sensitive, case-sensitive string.Compare; any other name returns 0 without a
        /// native call and leaves value unchanged.
        /// </summary>
        public uint GetVariable(uint deviceId, string name, ref object value)
        {
            uint result = 0u;
            // The first two names box the value as bool, so callers must unbox it with the type
            // that matches the name they asked for.
            if (string.Compare(name, USBDevice.DecodeString(name, 1375502720, null, 0)) == 0)
            {
                List<byte> buffer = new List<byte>();
                buffer.AddRange(Encoding.Unicode.GetBytes(name));
                buffer.Add(0);
                buffer.Add(0);
                GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
                IntPtr namePtr = handle.AddrOfPinnedObject();
                uint raw = 0u;
                result = getVariableCall.Invoke(deviceId, namePtr, ref raw);
                if (result == 0u)
                {
                    // Assigned only on success; value is boxed, so callers receive an object
                    // holding a bool.
                    value = ConversionHelpers.UIntToBool(raw);
                }
                handle.Free();
            }
            else if (string.Compare(name, USBDevice.DecodeString(name, 1375502769, null, 4)) == 0)
            {
                List<byte> buffer = new List<byte>();
                buffer.AddRange(Encoding.Unicode.GetBytes(name));
                buffer.Add(0);
                buffer.Add(0);
                GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
                IntPtr namePtr = handle.AddrOfPinnedObject();
                uint raw = 0u;
                result = getVariableCall.Invoke(deviceId, namePtr, ref raw);
                if (result == 0u)
                {
                    value = ConversionHelpers.UIntToBool(raw);
                }
                handle.Free();
            }
            else if (string.Compare(name, COMPort.DecodeString(1394001294, 0, null, 5)) == 0)
            {
                List<byte> buffer = new List<byte>();
                buffer.AddRange(Encoding.Unicode.GetBytes(name));
                buffer.Add(0);
                buffer.Add(0);
                GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
                IntPtr namePtr = handle.AddrOfPinnedObject();
                uint raw = 0u;
                result = getVariableCall.Invoke(deviceId, namePtr, ref raw);
                if (result == 0u)
                {
                    // The third name keeps the raw uint, so this branch boxes a uint, not a bool.
                    value = raw;
                }
                handle.Free();
            }
            // Stays 0 when no name matched, which callers cannot tell apart from a successful
            // read.
            return result;
        }

        /// <summary>
        /// Writes one of two recognised boolean variables. Any other name returns 0 without a
        /// native call.
        /// </summary>
        public uint SetVariable(uint deviceId, string name, object value)
        {
            uint result = 0u;
            if (string.Compare(name, USBDevice.DecodeString(null, 1375502722, null, 2)) == 0)
            {
                List<byte> buffer = new List<byte>();
                buffer.AddRange(Encoding.Unicode.GetBytes(name));
                buffer.Add(0);
                buffer.Add(0);
                GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
                IntPtr namePtr = handle.AddrOfPinnedObject();
                // value must be a boxed bool; any other boxed type throws InvalidCastException,
                // and null throws NullReferenceException, before the native call.
                uint raw = ConversionHelpers.BoolToUInt((bool)value);
                result = setVariableCall.Invoke(deviceId, namePtr, ref raw);
                handle.Free();
            }
            else if (string.Compare(name, USBDevice.DecodeString(name, 1375502768, null, 5)) == 0)
            {
                List<byte> buffer = new List<byte>();
                buffer.AddRange(Encoding.Unicode.GetBytes(name));
                buffer.Add(0);
                buffer.Add(0);
                GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
                IntPtr namePtr = handle.AddrOfPinnedObject();
                uint raw = ConversionHelpers.BoolToUInt((bool)value);
                result = setVariableCall.Invoke(deviceId, namePtr, ref raw);
                handle.Free();
            }
            // 0 here covers both a successful write and an unrecognised name.
            return result;
        }

        /// <summary>
        /// Sends a byte buffer to a named target with an options string; all three inputs are
        /// pinned together for the duration of the single native call.
        /// </summary>
        public uint SendDataBuffer(string target, byte[] data, string options)
        {
            List<byte> targetBuffer = new List<byte>();
            targetBuffer.AddRange(Encoding.Unicode.GetBytes(target));
            targetBuffer.Add(0);
            targetBuffer.Add(0);
            GCHandle targetHandle = GCHandle.Alloc(targetBuffer.ToArray(), GCHandleType.Pinned);
            IntPtr targetPtr = targetHandle.AddrOfPinnedObject();
            // Unlike the two strings, the data carries no terminator; its length travels as a
            // separate argument.
            uint length = (uint)data.Length;
            GCHandle dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            IntPtr dataPtr = dataHandle.AddrOfPinnedObject();
            List<byte> optionsBuffer = new List<byte>();
            optionsBuffer.AddRange(Encoding.Unicode.GetBytes(options));
            optionsBuffer.Add(0);
            optionsBuffer.Add(0);
            GCHandle optionsHandle = GCHandle.Alloc(optionsBuffer.ToArray(), GCHandleType.Pinned);
            IntPtr optionsPtr = optionsHandle.AddrOfPinnedObject();
            // All three pinned handles must stay alive until this call returns, which is why they
            // are freed only afterwards.
            uint result = sendDataCall.Invoke(targetPtr, dataPtr, length, optionsPtr);
            targetHandle.Free();
            dataHandle.Free();
            optionsHandle.Free();
            return result;
        }

        /// <summary>
        /// Passes three UTF-16 strings (target, text and options) to the export bound to
        /// sendTextCall.
        /// </summary>
        public uint BinFileToPrintSpooler(string target, string text, string options)
        {
            List<byte> targetBuffer = new List<byte>();
            targetBuffer.AddRange(Encoding.Unicode.GetBytes(target));
            targetBuffer.Add(0);
            targetBuffer.Add(0);
            GCHandle targetHandle = GCHandle.Alloc(targetBuffer.ToArray(), GCHandleType.Pinned);
            IntPtr targetPtr = targetHandle.AddrOfPinnedObject();
            List<byte> textBuffer = new List<byte>();
            textBuffer.AddRange(Encoding.Unicode.GetBytes(text));
            textBuffer.Add(0);
            textBuffer.Add(0);
            GCHandle textHandle = GCHandle.Alloc(textBuffer.ToArray(), GCHandleType.Pinned);
            IntPtr textPtr = textHandle.AddrOfPinnedObject();
            List<byte> optionsBuffer = new List<byte>();
            optionsBuffer.AddRange(Encoding.Unicode.GetBytes(options));
            optionsBuffer.Add(0);
            optionsBuffer.Add(0);
            GCHandle optionsHandle = GCHandle.Alloc(optionsBuffer.ToArray(), GCHandleType.Pinned);
            IntPtr optionsPtr = optionsHandle.AddrOfPinnedObject();
            uint result = sendTextCall.Invoke(targetPtr, textPtr, optionsPtr);
            targetHandle.Free();
            textHandle.Free();
            optionsHandle.Free();
            return result;
        }

        /// <summary>
        /// Lists installed printers in two passes. An error on the first pass returns at once and
        /// leaves devices unchanged; a count of 0 yields an empty array.
        /// </summary>
        public uint EnumInstalledPrinters(ref DeviceInterop.RecordData[] devices)
        {
            uint count = 0u;
            // A null list pointer asks only for the number of entries, which the native side
            // writes into count.
            uint result = enumInstalledPrintersCall.Invoke(IntPtr.Zero, ref count);
            if (result != 0u)
            {
                return result;
            }
            if (count == 0u)
            {
                devices = new DeviceInterop.RecordData[0];
                return 0u;
            }
            int itemSize = Marshal.SizeOf(typeof(DeviceInterop.RecordData));
            // One contiguous block sized by the marshalled struct size; for example, 3 entries of
            // 64 bytes need 192 bytes.
            IntPtr listPtr = Marshal.AllocHGlobal(itemSize * (int)count);
            List<DeviceInterop.RecordData> items = new List<DeviceInterop.RecordData>();
            // count is passed by ref again, so the native side may change it; the loop below uses
            // the value it reports.
            result = enumInstalledPrintersCall.Invoke(listPtr, ref count);
            if (result == 0u)
            {
                for (int i = 0; i < count; i++)
                {
                    // Entry i sits at offset i times itemSize, so with 64-byte entries the third
                    // one starts at byte 128.
                    items.Add((DeviceInterop.RecordData)Marshal.PtrToStructure(IntPtr.Add(listPtr, i * itemSize), typeof(DeviceInterop.RecordData)));
                }
                // devices is replaced only when the second pass succeeds; on failure it keeps its
                // previous value.
                devices = items.ToArray();
            }
            // Freed on success and failure alike; the copied structs no longer depend on this
            // block.
            Marshal.FreeHGlobal(listPtr);
            return result;
        }

        /// <summary>
        /// Opens an installed printer by its UTF-16 name; the native side writes the new id into
        /// deviceHandle.
        /// </summary>
        public uint OpenInstalledPrinter(string text, ref uint deviceHandle)
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(Encoding.Unicode.GetBytes(text));
            buffer.Add(0);
            buffer.Add(0);
            GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
            IntPtr textPtr = handle.AddrOfPinnedObject();
            uint result = openInstalledPrinterCall.Invoke(textPtr, ref deviceHandle);
            handle.Free();
            return result;
        }

        /// <summary>
        /// Same two-pass enumeration as EnumInstalledPrinters, applied to UsbDeviceData entries.
        /// </summary>
        public uint EnumUSBDevices(ref DeviceInterop.UsbDeviceData[] devices)
        {
            uint count = 0u;
            uint result = enumUsbDevicesCall.Invoke(IntPtr.Zero, ref count);
            if (result != 0u)
            {
                return result;
            }
            if (count == 0u)
            {
                devices = new DeviceInterop.UsbDeviceData[0];
                return 0u;
            }
            int itemSize = Marshal.SizeOf(typeof(DeviceInterop.UsbDeviceData));
            IntPtr listPtr = Marshal.AllocHGlobal(itemSize * (int)count);
            List<DeviceInterop.UsbDeviceData> items = new List<DeviceInterop.UsbDeviceData>();
            result = enumUsbDevicesCall.Invoke(listPtr, ref count);
            if (result == 0u)
            {
                for (int i = 0; i < count; i++)
                {
                    items.Add((DeviceInterop.UsbDeviceData)Marshal.PtrToStructure(IntPtr.Add(listPtr, i * itemSize), typeof(DeviceInterop.UsbDeviceData)));
                }
                devices = items.ToArray();
            }
            Marshal.FreeHGlobal(listPtr);
            return result;
        }

        /// <summary>
        /// Passes the vendor and product ids as shorts together with a terminated UTF-16 string,
        /// and receives the new device id by ref.
        /// </summary>
        public uint OpenPrinterUSBById(short vid, short pid, string text, ref uint deviceHandle)
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(Encoding.Unicode.GetBytes(text));
            buffer.Add(0);
            buffer.Add(0);
            GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
            IntPtr textPtr = handle.AddrOfPinnedObject();
            uint result = openUsbByIdCall.Invoke(vid, pid, textPtr, ref deviceHandle);
            handle.Free();
            return result;
        }

        /// <summary>
        /// Opens a device from one enumerated entry by copying the struct into unmanaged memory for
        /// the duration of the call.
        /// </summary>
        public uint OpenPrinterUSB(DeviceInterop.UsbDeviceData device, ref uint deviceHandle)
        {
            IntPtr devicePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInterop.UsbDeviceData)));
            // fDeleteOld is false because the block is new and holds nothing to release.
            Marshal.StructureToPtr(device, devicePtr, false);
            uint result = openUsbCall.Invoke(devicePtr, ref deviceHandle);
            Marshal.FreeHGlobal(devicePtr);
            return result;
        }

        /// <summary>
        /// Same two-pass enumeration, except that the timeout is passed on both passes, so a slow
        /// network search can cost up to twice that time.
        /// </summary>
        public uint EnumETHDevices(ref DeviceInterop.DocumentInfoData[] entries, uint timeout)
        {
            uint count = 0u;
            // The first pass uses the same timeout as the second; a zero count here returns an
            // empty array without a second search.
            uint result = enumEthDevicesCall.Invoke(IntPtr.Zero, ref count, timeout);
            if (result != 0u)
            {
                return result;
            }
            if (count == 0u)
            {
                entries = new DeviceInterop.DocumentInfoData[0];
                return 0u;
            }
            int itemSize = Marshal.SizeOf(typeof(DeviceInterop.DocumentInfoData));
            IntPtr listPtr = Marshal.AllocHGlobal(itemSize * (int)count);
            List<DeviceInterop.DocumentInfoData> items = new List<DeviceInterop.DocumentInfoData>();
            result = enumEthDevicesCall.Invoke(listPtr, ref count, timeout);
            if (result == 0u)
            {
                for (int i = 0; i < count; i++)
                {
                    items.Add((DeviceInterop.DocumentInfoData)Marshal.PtrToStructure(IntPtr.Add(listPtr, i * itemSize), typeof(DeviceInterop.DocumentInfoData)));
                }
                entries = items.ToArray();
            }
            Marshal.FreeHGlobal(listPtr);
            return result;
        }

        /// <summary>
        /// Sends the address text as UTF-16 along with the port number, and receives the new device
        /// id by ref.
        /// </summary>
        public uint OpenPrinterETH(string text, uint port, ref uint deviceHandle)
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(Encoding.Unicode.GetBytes(text));
            buffer.Add(0);
            buffer.Add(0);
            GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
            IntPtr textPtr = handle.AddrOfPinnedObject();
            uint result = openEthCall.Invoke(textPtr, port, ref deviceHandle);
            handle.Free();
            return result;
        }

        /// <summary>
        /// Opens an Ethernet device from an enumerated entry, using the same copy-in and free
        /// pattern as OpenPrinterUSB.
        /// </summary>
        public uint OpenPrinterETHDevice(DeviceInterop.DocumentInfoData entry, ref uint deviceHandle)
        {
            IntPtr entryPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInterop.DocumentInfoData)));
            Marshal.StructureToPtr(entry, entryPtr, false);
            uint result = openEthDeviceCall.Invoke(entryPtr, ref deviceHandle);
            Marshal.FreeHGlobal(entryPtr);
            return result;
        }

        /// <summary>
        /// Same two-pass enumeration as the others, applied to ComSettingsData entries.
        /// </summary>
        public uint EnumCOMPorts(ref DeviceInterop.ComSettingsData[] items)
        {
            uint count = 0u;
            uint result = enumComPortsCall.Invoke(IntPtr.Zero, ref count);
            if (result != 0u)
            {
                return result;
            }
            if (count == 0u)
            {
                items = new DeviceInterop.ComSettingsData[0];
                return 0u;
            }
            int itemSize = Marshal.SizeOf(typeof(DeviceInterop.ComSettingsData));
            IntPtr listPtr = Marshal.AllocHGlobal(itemSize * (int)count);
            List<DeviceInterop.ComSettingsData> list = new List<DeviceInterop.ComSettingsData>();
            result = enumComPortsCall.Invoke(listPtr, ref count);
            if (result == 0u)
            {
                for (int i = 0; i < count; i++)
                {
                    list.Add((DeviceInterop.ComSettingsData)Marshal.PtrToStructure(IntPtr.Add(listPtr, i * itemSize), typeof(DeviceInterop.ComSettingsData)));
                }
                items = list.ToArray();
            }
            Marshal.FreeHGlobal(listPtr);
            return result;
        }

        /// <summary>
        /// Opens a COM printer from a UTF-16 string; OpenPrinterCOMPort below takes a full
        /// ComSettingsData struct instead.
        /// </summary>
        public uint OpenPrinterCOM(string text, ref uint deviceHandle)
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(Encoding.Unicode.GetBytes(text));
            buffer.Add(0);
            buffer.Add(0);
            GCHandle handle = GCHandle.Alloc(buffer.ToArray(), GCHandleType.Pinned);
            IntPtr textPtr = handle.AddrOfPinnedObject();
            uint result = openComCall.Invoke(textPtr, ref deviceHandle);
            handle.Free();
            return result;
        }

        /// <summary>
        /// Copies the settings struct into unmanaged memory, passes its pointer and frees it once
        /// the id has been written back.
        /// </summary>
        public uint OpenPrinterCOMPort(DeviceInterop.ComSettingsData item, ref uint deviceHandle)
        {
            IntPtr itemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInterop.ComSettingsData)));
            Marshal.StructureToPtr(item, itemPtr, false);
            uint result = openComPortCall.Invoke(itemPtr, ref deviceHandle);
            Marshal.FreeHGlobal(itemPtr);
            return result;
        }

        /// <summary>
        /// Static field initializer, so it is set before the constructor first runs; its value
        /// comes from a DecodeString call.
        /// </summary>
        private static string LibraryName = USBDevice.DecodeString(null, 1375502691, null, 8);

        /// <summary>
        /// Delegates with identical signatures are still distinct types, and each field must keep
        /// the exact type it is resolved with in the constructor.
        /// </summary>
        internal delegate uint NoArgCall();
        internal delegate uint UintCall(uint p0);
        private delegate uint UintIntPtrCall(uint p0, IntPtr p1);
        private delegate uint IntPtrCall(IntPtr p0);
        private delegate uint UintRefByteCall(uint p0, ref byte p1);
        private delegate uint UintIntPtrCallB(uint p0, IntPtr p1);
        private delegate uint NoArgUintCall();
        private delegate uint UintRefShortCall(uint p0, ref short p1);
        private delegate uint ByteIntPtrCall(byte p0, IntPtr p1);
        internal delegate uint UintRefUintCall(uint p0, ref uint p1);
        private delegate uint UintRefUintCallB(uint p0, ref uint p1);
        private delegate uint UintPairCall(uint p0, uint p1);
        private delegate uint UintPairCallB(uint p0, uint p1);
        private delegate uint UintPairCallC(uint p0, uint p1);
        private delegate uint UintSingleCall(uint p0);
        private delegate uint UintSingleCallB(uint p0);
        internal delegate uint UintRefUintCallC(uint p0, ref uint p1);
        private delegate uint UintRefUintCallD(uint p0, ref uint p1);
        private delegate uint UintRefUintCallE(uint p0, ref uint p1);
        /// <summary>
        /// Matches ReadBufferValue's call: device id, buffer pointer, capacity and a ref count of
        /// bytes received.
        /// </summary>
        private delegate uint UintBufferCall(uint p0, IntPtr p1, uint p2, ref uint p3);
        internal delegate uint UintIntPtrRefCall(uint p0, IntPtr p1, ref uint p2);
        private delegate uint IntPtrBufferCall(IntPtr p0, IntPtr p1, uint p2, IntPtr p3);
        private delegate uint IntPtrRefUintCall(IntPtr p0, ref uint p1);
        private delegate uint IntPtrRefUintCallB(IntPtr p0, ref uint p1);
        private delegate uint IntPtrRefUintCallC(IntPtr p0, ref uint p1);
        private delegate uint ShortPairCall(short p0, short p1, IntPtr p2, ref uint p3);
        private delegate uint IntPtrTripleCall(IntPtr p0, IntPtr p1, IntPtr p2);
        private delegate uint IntPtrRefUintCallD(IntPtr p0, ref uint p1);
        private delegate uint UintIntPtrPairCall(uint p0, IntPtr p1, IntPtr p2);
        private delegate uint IntPtrRefUintUintCall(IntPtr p0, ref uint p1, uint p2);
        private delegate uint UintIntPtrUintCall(uint p0, IntPtr p1, uint p2);
        private delegate uint UintIntPtrPairUintCall(uint p0, IntPtr p1, IntPtr p2, uint p3);
        private delegate uint UintPairCallD(uint p0, uint p1);
        private delegate uint IntPtrRefUintCall2(IntPtr p0, ref uint p1);
        private delegate uint IntPtrRefUintCall3(IntPtr p0, ref uint p1);
        private delegate uint IntPtrRefUintCall4(IntPtr p0, ref uint p1);
        private delegate uint IntPtrRefUintCall5(IntPtr p0, ref uint p1);
        private delegate uint IntPtrUintRefCall(IntPtr p0, uint p1, ref uint p2);
        private delegate uint UintPairCallE(uint p0, uint p1);
        private delegate uint UintByteCall(uint p0, byte p1);
        private delegate uint UintByteCallC(uint p0, byte p1);
        internal delegate uint UintByteUintCall(uint p0, byte p1, uint p2);
        private delegate uint UintRefUintCallF(uint p0, ref uint p1);
        private delegate uint UintByteUintPairCall(uint p0, byte p1, uint p2, uint p3);
        internal delegate uint UintByteCallB(uint p0, byte p1);
        private delegate uint UintPairCallF(uint p0, uint p1);
        private delegate uint UintIntPtrUintRefCall(uint p0, IntPtr p1, uint p2, ref uint p3);
        private delegate uint UintRefUintIntPtrCall(uint p0, ref uint p1, IntPtr p2);
        private delegate uint UintPairCallG(uint p0, uint p1);
        private delegate uint UintPairCallH(uint p0, uint p1);
        private delegate uint UintIntPtrPairCall2(uint p0, IntPtr p1, IntPtr p2);
        private delegate uint UintIntPtrPairCallB(uint p0, IntPtr p1, IntPtr p2);
        private delegate uint UintIntPtrPairCallC(uint p0, IntPtr p1, IntPtr p2);
        private delegate uint UintIntPtrUintIntPtrCall(uint p0, IntPtr p1, uint p2, IntPtr p3);
        private delegate uint UintRefUintCallG(uint p0, ref uint p1);
        /// <summary>
        /// Seven parameters in the order WriteRawImage passes them; reordering either side would
        /// send width and height into the wrong slots.
        /// </summary>
        private delegate uint UintByteIntPtrCall(uint p0, byte p1, IntPtr p2, uint p3, uint p4, uint p5, IntPtr p6);
        private delegate uint UintByteByteCall(uint p0, byte p1, byte p2);
        private delegate uint UintIntPtrRefUintCall(uint p0, IntPtr p1, ref uint p2);
    }
}
