using System;
using System.IO;
using System.Reflection;
using App.Printing;

namespace Custom.RaldeRioAPI
{
    public partial class RaldeRioAPIWrap
    {
        #region Private members

        /// <summary>
        /// True only between a fully successful InitLibrary, including the version check, and a
        /// successful DeInitLibrary.
        /// </summary>
        private bool m_bInitialized = false;
        /// <summary>
        /// This one instance is handed to every RaldeRioDevice that the Open methods return, so all
        /// devices opened through this wrapper share it.
        /// </summary>
        private PrinterApi m_ccw = null;
        private static string LIBRARY_VERSION = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        private uint m_dwCCWLogVerbosity;
        private string m_strLogFolderPath;
        private CcwLogVerbosity m_ccwLogVerbosity;

        #endregion

        #region CcwLogVerbosity enum declaration

        /// <summary>
        /// Byte-backed levels ordered from no output (0) to the most detail (7). Code that compares
        /// levels depends on this ascending order, so new values must keep it.
        /// </summary>
        public enum CcwLogVerbosity : byte
        {
            CCW_LOG_DISABLED = 0,   // NO LOGS GENERATED
            CCW_LOG_FATAL = 1,      // FATAL ERROR OCCURRED
            CCW_LOG_ERROR = 2,      // ERROR OCCURRED
            CCW_LOG_WARNING = 3,    // WARNING LOG
            CCW_LOG_INFO = 4,       // INFORMATIONAL LOG
            CCW_LOG_FUNCTIONS = 5,  // ALL LIBRARY FUNCTIONS CALLED
            CCW_LOG_DEBUG = 6,      // DEBUG
            CCW_LOG_DEEP_DEBUG = 7  // DEBUG VERBOSE MODE
        }

        #endregion

        #region Public constructors

        /// <summary>
        /// RaldeRioAPI C# initialization constructor. Logs disabled.
        /// </summary>
        public RaldeRioAPIWrap()
        {
            #region Start Wrapper

            // Only RaldeRioAPIWrapException is caught, and "throw;" keeps its original stack
            // trace. Other exception types from the PrinterApi constructor reach the caller as
            // they are.
            try
            {
                m_ccw = new PrinterApi();
            }
            catch (RaldeRioAPIWrapException)
            {
                throw; // throw to caller function
            }

            #endregion Start Wrapper

            // init Wrapper Logs: disabled
            Init_Logger(CcwLogVerbosity.CCW_LOG_DISABLED, null);
        }

        /// <summary>
        /// RaldeRioAPI C# initialization function with Logs parameter
        /// </summary>
        /// <param name="logVerbosity">log verbosity level</param>
        /// <param name="strLogFolderPath">Path of the log file to be initialized.
        /// The path guarantees the same verbosity level for all apps loading this dll, 
        /// with different logs file names with a DateTime stamp </param>
        public RaldeRioAPIWrap(CcwLogVerbosity logVerbosity, string strLogFolderPath)
        {
            #region Start Wrapper

            try
            {
                m_ccw = new PrinterApi();
            }
            catch (RaldeRioAPIWrapException)
            {
                throw; // throw to caller function
            }

            #endregion Start Wrapper

            // Runs only after PrinterApi was created. If that constructor throws, no logger is set
            // up for this instance.
            Init_Logger(logVerbosity, strLogFolderPath);
        }

        #endregion

        #region Public members

        /// <summary>
        /// RaldeRioAPI Library initialization
        /// </summary>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public void InitLibrary()
        {
            #region Local variables

            // The zero start values are only there for definite assignment. Each is overwritten
            // before it is read.
            uint dwErrorCode = 0;               // error code
            uint dwLibraryVersion = 0;          // version reported by the hardware library
            object objVariable = null;          // value read from the hardware library

            #endregion

            // "Enter" is logged before the init check, so a repeated call logs an entry even
            // though it returns at once.
            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            // Repeated calls return here without calling the library again, so a second
            // InitLibrary is harmless.
            if (m_bInitialized == true) return;

            // A nonzero code that CheckResult accepts ends the call here. The version is then not
            // read or compared, and m_bInitialized stays false, so every other method keeps
            // throwing ERR_LIBRARY_NOTINIZIALIZED until a later InitLibrary call gets a zero code.
            if ((dwErrorCode = m_ccw.InitLibrary(m_ccwLogVerbosity, m_strLogFolderPath)) != 0)
            {
                // API function may be returning an error value:
                if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode))
                {
                    throw new RaldeRioAPIWrapException(dwErrorCode);
                }

                Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");
                return;
            }

            // Boxing a uint gives the library an object of the expected type to fill through the
            // ref parameter. Device id 0 addresses library-wide variables, the same id SetVariable
            // always passes.
            objVariable = dwLibraryVersion;
            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.GetVariable(0, "API_VERSION", ref objVariable)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }
            // Unboxing needs the exact boxed type. If the library stores anything other than a
            // uint, this cast throws InvalidCastException instead of a RaldeRioAPIWrapException.
            dwLibraryVersion = (uint)objVariable;

            Logger.Write(Logger.GetLogger(), Logger.Info, "Hardware library version: " + dwLibraryVersion.ToString());
            Logger.Write(Logger.GetLogger(), Logger.Info, "Expected library version: " + ConstantHolder.ExpectedLibraryVersion.ToString());

            // Only an exact match is accepted. Any newer or older hardware library fails here, and
            // m_bInitialized stays false.
            if (dwLibraryVersion != ConstantHolder.ExpectedLibraryVersion)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_INCOMPATIBLE_DLL);
            }

            // This is the only place the flag becomes true: after a zero init code and a matching
            // version. All calls that need the library test this flag first.
            m_bInitialized = true;

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");
        }

        /// <summary>
        /// RaldeRioAPI DeInitialization library function
        /// </summary>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public void DeInitLibrary()
        {
            #region Local variables

            uint dwErrorCode;    // error code

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            // Calling this before InitLibrary, or twice in a row, does nothing and does not throw.
            if (m_bInitialized == true)
            {
                // As in InitLibrary, a nonzero code accepted by CheckResult returns early and
                // leaves m_bInitialized true, so a later DeInitLibrary call reaches the library
                // again.
                if ((dwErrorCode = m_ccw.DeInitLibrary()) != 0)
                {
                    // API function may be returning an error value:
                    if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode))
                    {
                        throw new RaldeRioAPIWrapException(dwErrorCode);
                    }

                    Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");
                    return;
                }

                m_bInitialized = false;

                Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");
            }
        }

        /// <summary>
        /// GetAPIVersion gets the library's current API Version String
        /// </summary>
        /// <returns>string containing API version</returns>
        public string GetAPIVersion()
        {
            // This needs no InitLibrary call, unlike GetAPIVersionHwLibrary, and it never touches
            // m_ccw.
            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            Logger.Write(Logger.GetLogger(), Logger.Info, "Wrapper Version is " + LIBRARY_VERSION);

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return LIBRARY_VERSION;
        }

        /// <summary>
        /// RaldeRioAPI GetAPIVersionHwLibrary library function
        /// </summary>
        /// <returns>string containing API version of the harware specific part</returns>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public string GetAPIVersionHwLibrary()
        {
            #region Local variables

            string strAPIVersion;// version of the hardware dependent API (.dll)
            uint dwErrorCode;    // error code

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            // Unlike GetAPIVersion, this asks the hardware library, so the wrapper must be
            // initialized first.
            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // strAPIVersion is assigned by the out call. It is logged and returned only when
            // CheckResult accepts the code.
            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.GetAPIVersion(
                    out strAPIVersion)))
            {
                // API function returned an error value:
                Logger.Write(Logger.GetLogger(), Logger.Info, "Unable to get the hardware library version");

                // The log line is written before the throw, so the failure shows in the log even
                // when the caller catches the exception.
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, "Hardware library API version: " + strAPIVersion);
            Logger.Write(Logger.GetLogger(), Logger.Info, "Hardware library version: " + strAPIVersion);

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return strAPIVersion;
         }

        /// <summary>
        /// RaldeRioAPI GetVariable library function
        /// </summary>
        /// <param name="device">device handle</param>
        /// <param name="var">variable</param>
        /// <returns>value of the variable</returns>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public object GetVariable(RaldeRioDevice device, string var)
        {
            #region Local variables

            uint dwErrorCode;              // error code
            object objVariable = null;     // value of the variable

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // Concatenating with "" turns a null var into an empty log line instead of throwing
            // before the library call.
            Logger.Write(Logger.GetLogger(), Logger.Info, "" + var);

            // A null device maps to id 0, the id used for library-wide variables, so the same
            // method reads both global and per-device values.
            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.GetVariable(
                    device == null ? 0 : device.DeviceId, var, ref objVariable)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, var + " = " + objVariable);

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return objVariable; 
         }

        /// <summary>
        /// RaldeRioAPI SetVariable library function.
        /// Note that this API function does not require a device handle.
        /// </summary>
        /// <param name="device">NULL</param>
        /// <param name="var">variable to be set</param>
        /// <param name="value">value of the variable</param>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public void SetVariable(object device, string var, object value)
        {
            #region Local variables

            uint dwErrorCode;    // error code

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // String concatenation writes null var or value as empty text, so logging does not
            // throw on null.
            Logger.Write(Logger.GetLogger(), Logger.Info, var + " = " + value);

            // Device id 0 is always passed, whatever the device argument holds. That makes every
            // write library-wide, matching the summary note.
            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.SetVariable(0, var, value)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");
        }

        /// <summary>
        /// RaldeRioAPI BinFileToPrintSpooler library function.
        /// Note that this API function does not require a device handle.
        /// </summary>
        /// <param name="strPrinterName">The name of the spool printer</param>
        /// <param name="strFilePath">Full file path to a file to be printed (send to printer)</param>
        /// <param name="strDocName">Document name</param>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public void BinFileToPrintSpooler(string strPrinterName
                             , string strFilePath
                             , string strDocName)
        {
            #region Local variables

            uint dwErrorCode;    // error code

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // The checks run in this order: printer name, then path text, then file existence.
            // strDocName is not checked and may reach the library as null.
            if (String.IsNullOrWhiteSpace(strPrinterName))
            {
                throw new RaldeRioAPIWrapException(
                        RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                        "Printer name is undefined");
            }

            if (String.IsNullOrWhiteSpace(strFilePath))
            {
                throw new RaldeRioAPIWrapException(
                        RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                        "File path storing binary data to be printed is undefined");
            }

            // File.Exists returns false, rather than throwing, for a missing file, a malformed
            // path or a path the process cannot access. All three cases end in the same exception
            // here. The file can still vanish between this check and the spooler call.
            if (!File.Exists(strFilePath))
            {
                throw new RaldeRioAPIWrapException(
                        RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                        "Document name is undefined");
            }

            // ToString is reached only after the null or whitespace checks above, so these two
            // calls cannot throw on null.
            Logger.Write(Logger.GetLogger(), Logger.Info, strPrinterName.ToString());
            Logger.Write(Logger.GetLogger(), Logger.Info, strFilePath.ToString());
            // The "" prefix keeps a null strDocName from throwing while logging.
            Logger.Write(Logger.GetLogger(), Logger.Info, "" + strDocName);

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.BinFileToPrintSpooler(
                       strPrinterName, strFilePath, strDocName)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");
        }

        /// <summary>
        /// RaldeRioAPI EnumInstalledPrinters library function
        /// </summary>
        /// <returns>array of printer info</returns>        
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public PrinterInfo[] EnumInstalledPrinters()
        {
            #region Local variables

            DeviceInterop.RecordData[] arrCcwPrinterInfo;       // This array contains general information about each supported device
            uint dwErrorCode;               // error code
            PrinterInfo[] arrPrinterInfo;

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // A ref argument must be definitely assigned. An empty array also means that if the
            // library reports no printers, the result is an empty array rather than null.
            arrCcwPrinterInfo = new DeviceInterop.RecordData[0];

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.EnumInstalledPrinters(ref arrCcwPrinterInfo)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }
                                
            // This count is logged at Info, while each entry is logged only at Debug, so lower
            // verbosity still shows how many printers were found.
            Logger.Write(Logger.GetLogger(), Logger.Info, arrCcwPrinterInfo.Length.ToString() + " installed printers found");

            // The result has one entry per record the library returned, in the same order.
            arrPrinterInfo = new PrinterInfo[arrCcwPrinterInfo.Length];

            for (int i = 0; i < arrCcwPrinterInfo.Length; ++i)
            {
                arrPrinterInfo[i] = new PrinterInfo(arrCcwPrinterInfo[i]);

                // Converted entries are logged, so this shows the wrapper's ToString view rather
                // than the raw record.
                Logger.Write(Logger.GetLogger(), Logger.Debug, "  " + arrPrinterInfo[i].ToString());
            }

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return arrPrinterInfo;            
        }

        /// <summary>
        /// RaldeRioAPI OpenInstalledPrinter library function
        /// </summary>
        /// <param name="strPrinterName">The printer driver name as present in the os install printers</param>
        /// <returns>printer device handle</returns>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public RaldeRioDevice OpenInstalledPrinter(string strPrinterName)
        {
            #region Local variables

            uint dwErrorCode;    // error code
            uint dwHandle;       // handle of device

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            if (String.IsNullOrWhiteSpace(strPrinterName))
            {
                throw new RaldeRioAPIWrapException(
                        RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                        "Printer name is undefined");
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, strPrinterName.ToString());

            // Must be assigned before it is passed by ref. The library's value replaces it on
            // success.
            dwHandle = 0;

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.OpenInstalledPrinter(
                   strPrinterName, ref dwHandle)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, "Installed printer handle: " + dwHandle.ToString());

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            // The device keeps the raw handle and the shared m_ccw, so it depends on this
            // wrapper's library staying initialized.
            return new RaldeRioDevice(dwHandle, m_ccw);
        }

        /// <summary>
        /// RaldeRioAPI EnumUSBDevices library function
        /// </summary>
        /// <returns>array of printer info</returns>        
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public USBDevice[] EnumUSBDevices()
        {
            #region Local variables

            DeviceInterop.UsbDeviceData[] arrCcwUsbDevices;       // This array contains general information about each supported device
            uint dwErrorCode;               // error code
            USBDevice[] arrUSBDevices;

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // Init UsbDeviceData array
            arrCcwUsbDevices = new DeviceInterop.UsbDeviceData[0];

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.EnumUSBDevices(ref arrCcwUsbDevices)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, arrCcwUsbDevices.Length.ToString() + " USB(s) device(s) found");

            // The result array is sized to exactly the returned count, in the library's order.
            arrUSBDevices = new USBDevice[arrCcwUsbDevices.Length];

            for (int i = 0; i < arrCcwUsbDevices.Length; ++i)
            {
                arrUSBDevices[i] = new USBDevice(arrCcwUsbDevices[i]);

                Logger.Write(Logger.GetLogger(), Logger.Debug, "  " + arrUSBDevices[i].ToString());
            }

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return arrUSBDevices;
        }

        /// <summary>
        /// RaldeRioAPI OpenPrinterUSB library function
        /// </summary>
        /// <param name="udevice">a detected USB Printer handle</param>
        /// <returns>printer device handle</returns>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public RaldeRioDevice OpenPrinterUSB(USBDevice udevice)
        {
            #region Local variables

            uint dwErrorCode;                               // error code
            uint dwDeviceHandle;                            // handle of device
            DeviceInterop.UsbDeviceData pCcwUsbRef;         // Input: device info
    
            #endregion

            // Must be assigned before it is passed by ref to OpenPrinterUSB.
            dwDeviceHandle = 0;

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // The null check comes before the VID and PID reads, which would otherwise throw
            // NullReferenceException.
            if (udevice == null)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                    "Invalid USBDevice null reference");
            }

            // A zero VID or PID is rejected before ToSnapshot, so only devices with both ids set
            // reach the library.
            if (udevice.VID == 0)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                    "Invalid USBDevice.VID parameter");
            }

            if (udevice.PID == 0)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                    "Invalid USBDevice.PID parameter");
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, udevice.ToString());      

            // The library receives a snapshot built from udevice, not the wrapper object itself.
            pCcwUsbRef = udevice.ToSnapshot();

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.OpenPrinterUSB(pCcwUsbRef, ref dwDeviceHandle)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, dwDeviceHandle.ToString());

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return new RaldeRioDevice(dwDeviceHandle, m_ccw);
        }

        /// <summary>
        /// RaldeRioAPI EnumETHDevices library function
        /// </summary>
        /// <returns>array of printer info</returns>        
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public ETHDevice[] EnumETHDevices(uint dwSearchTimeout)
        {
            #region Local variables

            DeviceInterop.DocumentInfoData[] arrCcwEthDevices;       // This array contains general information about each supported device
            uint dwErrorCode;               // error code
            ETHDevice[] arrEthDevices;

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // The timeout is passed to the library unchanged, in milliseconds. A value of 0 is not
            // rejected here.
            Logger.Write(Logger.GetLogger(), Logger.Info, "Search timout: " + dwSearchTimeout.ToString() + " ms" );

            // Init DocumentInfoData array
            arrCcwEthDevices = new DeviceInterop.DocumentInfoData[0];

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.EnumETHDevices(ref arrCcwEthDevices, dwSearchTimeout)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, arrCcwEthDevices.Length.ToString() + " ETH printer device(s) found");

            // One ETHDevice is created for each returned record, in the same order.
            arrEthDevices = new ETHDevice[arrCcwEthDevices.Length];

            for (int i = 0; i < arrCcwEthDevices.Length; ++i)
            {
                arrEthDevices[i] = new ETHDevice(arrCcwEthDevices[i]);

                Logger.Write(Logger.GetLogger(), Logger.Debug, "  " + arrEthDevices[i].ToString());
            }

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return arrEthDevices;
        }

        /// <summary>
        /// RaldeRioAPI OpenPrinterETH library function with default port 9100
        /// </summary>
        /// <param name="strPrinterIPAddress">The ip address of a detected ETH printer device</param>
        /// <param name="dwPrinterIPPort">The ip port of the printer; if not specified by caller function then the default port 9100 is used</param>
        /// <returns>printer device handle</returns>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public RaldeRioDevice OpenPrinterETH(string strPrinterIPAddress, uint dwPrinterIPPort = 9100u)
        {
            #region Local variables

            uint dwErrorCode;    // error code
            uint dwDeviceHandle; // handle of device

            #endregion

            // Must be assigned before it is passed by ref to OpenPrinterETH.
            dwDeviceHandle = 0;

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // Only emptiness is checked. Whether the text is a valid address is left to the
            // library.
            if (String.IsNullOrWhiteSpace(strPrinterIPAddress))
            {
                throw new RaldeRioAPIWrapException(
                        RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                       "Printer IP address is undefined");
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, strPrinterIPAddress.ToString());
            Logger.Write(Logger.GetLogger(), Logger.Info, dwPrinterIPPort.ToString());                      

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.OpenPrinterETH(
                    strPrinterIPAddress, dwPrinterIPPort, ref dwDeviceHandle)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, dwDeviceHandle.ToString());

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return new RaldeRioDevice(dwDeviceHandle, m_ccw);
        }

        /// <summary>
        /// RaldeRioAPI OpenPrinterETH library function with specified port
        /// </summary>
        /// <param name="ethdevice">a detected ETH device class</param>
        /// <returns>printer device handle</returns>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public RaldeRioDevice OpenPrinterETH(ETHDevice ethdevice)
        {
            #region Local variables

            uint dwErrorCode;                               // error code
            uint dwDeviceHandle;                            // handle of device
            DeviceInterop.DocumentInfoData pCcwETHRef;
    
            #endregion

            dwDeviceHandle = 0;

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // The null check comes before the IPAddress and IPPort reads.
            if (ethdevice == null)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                    "Invalid ETHDevice null reference");
            }

            // Only emptiness is checked. The address format is left to the library.
            if (String.IsNullOrWhiteSpace(ethdevice.IPAddress))
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                    "Invalid ETHDevice.IPAddress parameter");
            }

            // A zero port is rejected here, while the string overload passes any port through.
            if (ethdevice.IPPort == 0)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                    "Invalid CuETHDevice.IPPort parameter");
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, ethdevice.ToString());    

            // The library receives the settings built by ToSettings, not the ETHDevice object.
            pCcwETHRef = ethdevice.ToSettings();

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.OpenPrinterETHDevice(pCcwETHRef, ref dwDeviceHandle)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, dwDeviceHandle.ToString());

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return new RaldeRioDevice(dwDeviceHandle, m_ccw);
        }

        /// <summary>
        /// RaldeRioAPI EnumCOMPorts library function
        /// </summary>
        /// <returns>array of printer info</returns>        
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public COMPort[] EnumCOMPorts()
        {
            #region Local variables

            DeviceInterop.ComSettingsData[] arrCcwComPorts;       // This array contains general information about each supported device
            uint dwErrorCode;               // error code
            COMPort[] arrCOMPorts;

            #endregion

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                     RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // Init ComSettingsData array
            arrCcwComPorts = new DeviceInterop.ComSettingsData[0];

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.EnumCOMPorts(ref arrCcwComPorts)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, arrCcwComPorts.Length.ToString() + " COM port(s) found");

            // One COMPort is created for each returned record, in the same order.
            arrCOMPorts = new COMPort[arrCcwComPorts.Length];

            for (int i = 0; i < arrCcwComPorts.Length; ++i)
            {
                arrCOMPorts[i] = new COMPort(arrCcwComPorts[i]);

                Logger.Write(Logger.GetLogger(), Logger.Debug, "  " + arrCOMPorts[i].ToString());
            }

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return arrCOMPorts;
        }

        /// <summary>
        /// RaldeRioAPI OpenPrinterCOM library function with specified port parameters
        /// </summary>
        /// <param name="strcport">The COM port name of a detected COM device (e.g. COM1)</param>
        /// <returns>printer device handle</returns>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public RaldeRioDevice OpenPrinterCOM(string strcport)
        {
            #region Local variables

            // This overload passes only the port name. Any other port settings are left to the
            // library, while the COMPort overload passes a full settings record.
            uint dwErrorCode;                   // error code
            uint dwDeviceHandle;                // handle of device
    
            #endregion

            dwDeviceHandle = 0;

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

            // Only emptiness is checked. Whether the name is an existing port is left to the
            // library, which reports it through its error code.
            if (String.IsNullOrWhiteSpace(strcport))
            {
                throw new RaldeRioAPIWrapException(
                      RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                       "COM port name is undefined");
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, strcport.ToString());

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.OpenPrinterCOM(
                         strcport, ref dwDeviceHandle)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, dwDeviceHandle.ToString());

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return new RaldeRioDevice(dwDeviceHandle, m_ccw);
        }

        /// <summary>
        /// RaldeRioAPI OpenPrinterCOM library function with specified port parameters
        /// </summary>
        /// <param name="cport">a detected COM port class</param>
        /// <returns>printer device handle</returns>
        /// <exception cref="RaldeRioAPIWrapException">
        /// This exception is raised in case of problems within the internal try/catch blocks</exception>
        public RaldeRioDevice OpenPrinterCOM(COMPort cport)
        {
            #region Local variables

            uint dwErrorCode;                               // error code
            uint dwDeviceHandle;                            // handle of device
            DeviceInterop.ComSettingsData pCcwCommRef;
    
            #endregion

            // Must be assigned before it is passed by ref to OpenPrinterCOMPort.
            dwDeviceHandle = 0;

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Enter");

            if (m_bInitialized == false)
            {
                throw new RaldeRioAPIWrapException(
                       RaldeRioAPIWrapException.RaldeRioAPIWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }

             // The null check comes before reading Port.
             if (cport == null)
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                    "Invalid COMPort null reference");
            }

            // Only the port name is validated here. Any other settings carried by cport go to the
            // library as GetCcwComPortRef builds them.
            if (String.IsNullOrWhiteSpace(cport.Port))
            {
                throw new RaldeRioAPIWrapException(
                    RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER,
                    "Invalid COMPort.Port parameter");
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, cport.ToString());      

            pCcwCommRef = cport.GetCcwComPortRef();

            if (!RaldeRioAPIWrapException.CheckResult(dwErrorCode = m_ccw.OpenPrinterCOMPort(pCcwCommRef, ref dwDeviceHandle)))
            {
                // API function returned an error value:
                throw new RaldeRioAPIWrapException(dwErrorCode);
            }

            Logger.Write(Logger.GetLogger(), Logger.Info, dwDeviceHandle.ToString());

            Logger.Write(Logger.GetLogger(), Logger.Functions, "Exit");

            return new RaldeRioDevice(dwDeviceHandle, m_ccw);
        }

        #endregion
    }
}
