/*
 * Wraps one printer device handle and forwards each public operation to a PrinterApi instance,
 * turning its numeric result codes into RaldeRioAPIWrapException throws and tracing entry,
 * arguments, results and exit through TraceLog. Most device calls share an integer flag: a caller
 * spins until it atomically moves the flag from 0 to 1, makes one API call, then writes 0 back
 * before it looks at the result. Argument checks such as an empty string, a null settings object,
 * a missing image file or a zero print width throw before the flag is taken. Terminate closes the
 * handle and sets DeviceId to zero, so a second Terminate returns at once.
 */
using System;
using System.IO;
using System.Threading;
using App.Printing;

namespace Custom.RaldeRioAPI
{
    /// <summary>
    /// Holds a device handle and the PrinterApi used for the calls on it. The constructor is
    /// internal, so code outside this assembly gets instances handed to it rather than creating
    /// them.
    /// </summary>
    public class RaldeRioDevice
    {
        /// <summary>
        /// Byte-sized connection kinds read back by GetCapCommPortType. COMMTYPE_OTHER is also the
        /// value that method starts from before the API fills it in.
        /// </summary>
        public enum CommunicationPortType : byte
        {
            COMMTYPE_USB = 0x01, //!< 해당장치의 연결 방식 : USB
            COMMTYPE_COM = 0x02, //!< 해당장치의 연결 방식 : RS232
            COMMTYPE_NET = 0x03, //!< 해당장치의 연결 방식 : Ethernet
            COMMTYPE_OTHER = 0xFF //!< 해당장치의 연결 방식 : Other
        };

        /// <summary>
        /// Passed unchanged by Cut to PrinterApi.CutPaper.
        /// </summary>
        public enum CutType : byte
        {
            CUT_TOTAL = 0x00, //!< 모든 용지 커트
            CUT_PARTIAL = 0x01 //!< 얼마간의 용지를 남기고 커트
        };

        /// <summary>
        /// Passed unchanged by both Eject and EjectWithTimeout.
        /// </summary>
        public enum EjectType : byte
        {
            EJ_EJECT = 0x00, //!< 용지를 장치 밖으로 배출
            EJ_RETRACT = 0x01 //!< 용지를 장치 안으로 회수
        };

        /// <summary>
        /// Passed unchanged by Align to PrinterApi.AlignPaper.
        /// </summary>
        public enum PaperAlignType : byte
        {
            PALIGN_PRINT = 0x00, //!< 인쇄위치에서 정지
            PALIGN_CUT = 0x01 //!< 절단위치에서 정지
        };

        /// <summary>
        /// Values are zero-based, so drawer 1 is 0x00 and drawer 2 is 0x01; OpenCashDrawer forwards
        /// the value as it is.
        /// </summary>
        public enum CashDrawerType : byte
        {
            CASH_DRAWER_1 = 0x00, //!< 캐쉬드로워 1번
            CASH_DRAWER_2 = 0x01 //!< 캐쉬드로워 2번
        };

        #region CustomWndAPI

        /// <summary>
        /// Handle given to every PrinterApi call in this class. Zero means the device is
        /// terminated, which Terminate tests before it closes anything.
        /// </summary>
        internal UInt32 DeviceId;
        /// <summary>
        /// Working-state flag: 0 while free, 1 while a thread is inside a guarded PrinterApi call.
        /// It starts at 0 when the object is built and is changed only through Interlocked, so the
        /// change is atomic and every thread sees it at once.
        /// </summary>
        int m_DWorkingState;
        /// <summary>
        /// Shared by all methods; set once in the constructor and not replaced afterwards.
        /// </summary>
        private PrinterApi m_PrinterApi;

        /// <summary>
        /// Stores the handle and API without checking them. A zero handle makes Terminate treat the
        /// device as already closed.
        /// </summary>
        internal RaldeRioDevice(UInt32 dwND_DeviceHandle, PrinterApi printerApi)
        {
            DeviceId = dwND_DeviceHandle;
            m_PrinterApi = printerApi;
        }

        /// <summary>
        /// Returns true only for the one caller that changes the flag from 0 to 1. While another
        /// thread holds it, the flag stays 1 and false is returned. SpinWait.SpinUntil calls this
        /// repeatedly, first spinning and then yielding, and has no timeout, so a waiting caller
        /// blocks until the holder writes 0 back.
        /// </summary>
        private bool TryEnterWorkingState()
        {
            return Interlocked.CompareExchange(ref m_DWorkingState, 1, 0) == 0;
        }

        /// <summary>
        /// Closes the handle through CloseDevice. When the close fails, the exception is thrown
        /// before DeviceId is cleared. The handle therefore stays set, and Terminate can be called
        /// again to retry.
        /// </summary>
        public void Terminate()
        {
            UInt32 result = 1;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Terminate() Start");

            // A zero handle means the device is already closed. Returning quietly lets Terminate
            // be called more than once without error.
            if (DeviceId == 0x0)
            {
                TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, "RaldeRioDevice.Terminate() : device is already terminated");
                return;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("RaldeRioDevice.Terminate() + HANDLE : {0}", DeviceId));

            // The close result goes through the same CheckResult test as every other call below.
            result = m_PrinterApi.CloseDevice(DeviceId);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            // Cleared only after a successful close, so any later Terminate call takes the early
            // return above.
            DeviceId = 0x0;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Terminate() End");
        }

        /// <summary>
        /// Reads the firmware version into an out string. The string is logged and returned only
        /// after CheckResult accepts the code; on failure the caller gets the exception instead of
        /// a partial value.
        /// </summary>
        public string GetInfoFirmwareVersion()
        {
            string strRetBuf;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetInfoFirmwareVersion() Start");

            // Waits for exclusive use of this object: the thread spins here until it owns the
            // flag, so no two calls guarded this way overlap on the same device object.
            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.GetFirmwareVersion(DeviceId, out strRetBuf);
            // Releases the flag before the result is checked. The throw below then happens with
            // the flag already back at 0, so a failed call does not keep other threads spinning.
            Interlocked.Exchange(ref m_DWorkingState, 0);

            // CheckResult decides whether the code counts as success. A rejected code is passed
            // unchanged into the exception's constructor and thrown.
            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("FirmwareVersion : {0}", strRetBuf));

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetInfoFirmwareVersion() End");

            return strRetBuf;
        }

        /// <summary>
        /// Same pattern as GetInfoFirmwareVersion: the model string comes back through an out
        /// parameter and is returned only on an accepted code.
        /// </summary>
        public string GetInfoDeviceModel()
        {
            string strRetBuf;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetInfoDeviceModel() Start");

            // The flag is taken only around the single API call; the trace writes before and after
            // it run outside the exclusive section.
            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.GetDeviceModel(DeviceId, out strRetBuf);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("DeviceModel : {0}", strRetBuf));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetInfoDeviceModel() End");

            return strRetBuf;
        }

        /// <summary>
        /// Reads the connection kind into a by-reference variable that starts at COMMTYPE_OTHER. If
        /// the API leaves it untouched on success, COMMTYPE_OTHER is what the caller gets.
        /// </summary>
        public CommunicationPortType GetCapCommPortType()
        {
            CommunicationPortType retCommPortType = CommunicationPortType.COMMTYPE_OTHER;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetCapCommPortType() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.GetPortType(DeviceId, ref retCommPortType);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            // Formatting an enum prints its member name, for example "CommPortType :
            // COMMTYPE_USB". A byte with no matching member, such as 0x04, prints as the number 4.
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("CommPortType : {0}", retCommPortType));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetCapCommPortType() End");

            return retCommPortType;
        }

        /// <summary>
        /// The availability flag starts at false and is overwritten by reference. A rejected result
        /// code throws rather than returning that default.
        /// </summary>
        public bool GetCapPrintAvailable()
        {
            bool ret = false;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetCapPrintAvailable() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.GetPrintAvailable(DeviceId, ref ret);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("PrintAvailable : {0}", ret));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetCapPrintAvailable() End");

            return ret;
        }

        /// <summary>
        /// The resolution starts at 0 and is filled by reference. The value is returned as the API
        /// reports it, with no conversion here.
        /// </summary>
        public UInt32 GetCapPrinterResolution()
        {
            UInt32 dwRetVal = 0;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetCapPrinterResolution() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.GetPrinterResolution(DeviceId, ref dwRetVal);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("PrinterResolution : {0}", dwRetVal));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetCapPrinterResolution() End");

            return dwRetVal;
        }

        /// <summary>
        /// Reads the current print width by reference. It pairs with SetCapPrintWidth, which writes
        /// the same setting.
        /// </summary>
        public UInt32 GetCapPrintWidth()
        {
            UInt32 dwRetVal = 0;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetCapPrintWidth() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.GetPrintWidth(DeviceId, ref dwRetVal);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("PrintWidth : {0}", dwRetVal));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetCapPrintWidth() End");

            return dwRetVal;
        }

        /// <summary>
        /// Zero is rejected with RESULT_INVALIDPARAMETER before the flag is taken. Any other value,
        /// however large, goes to the device, and the device's result code decides whether it is
        /// accepted.
        /// </summary>
        public void SetCapPrintWidth(UInt32 uiNewPrintWidth)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.SetCapPrintWidth() Start");

            if (uiNewPrintWidth == 0)
            {
                throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER, "uiNewPrintWidth is invalid.");
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("uiNewPrintWidth : {0}", uiNewPrintWidth));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.SetPrintWidth(DeviceId, uiNewPrintWidth);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.SetCapPrintWidth() End");
        }

        /// <summary>
        /// Asks the API for a ready flag by reference. A false result is a normal return; only a
        /// rejected result code throws.
        /// </summary>
        public bool PrinterIsReady()
        {
            bool retStatus = false;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrinterIsReady() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.PrinterIsReady(DeviceId, ref retStatus);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("IsReady : {0}", retStatus));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrinterIsReady() End");

            return retStatus;
        }

        /// <summary>
        /// Fills a numeric status and a CounterBlock structure in one API call, then combines both
        /// into a PrinterStatus object. The object is built only after CheckResult accepts the
        /// code.
        /// </summary>
        public PrinterStatus GetPrinterFullStatus()
        {
            UInt32 status = 0;
            // default() zeroes every field of the structure, so any field the API does not write
            // stays zero when it reaches PrinterStatus.
            DeviceInterop.CounterBlock stPrinterState = default(DeviceInterop.CounterBlock);

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetPrinterFullStatus() Start");

            UInt32 result = m_PrinterApi.GetPrinterFullStatus(DeviceId, ref status, ref stPrinterState);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            // The raw status number and the filled structure are both handed over; PrinterStatus
            // works out its own view of them.
            PrinterStatus retStatus = new PrinterStatus(stPrinterState, status);

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("Status : {0}", status));
            // Logs the object through its ToString, right after the raw number, so both forms
            // appear together in the trace.
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("PrinterStatus : {0}", retStatus));

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetPrinterFullStatus() End");

            return retStatus;
        }

        /// <summary>
        /// Sends plain text with the optional line-feed flag passed unchanged. A null or empty
        /// string throws RESULT_INVALIDPARAMETER, so an empty string never reaches the device.
        /// </summary>
        public void PrintText(string strText, bool bAddLF = false)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrintText() Start");

            if (string.IsNullOrEmpty(strText))
            {
                throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER, "strText is null or empty.");
            }

            // The full text goes to the trace log at ValueTrace level before it is sent.
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("strText : {0}", strText));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("bAddLF : {0}", bAddLF));

            SpinWait.SpinUntil(TryEnterWorkingState);
            // The text and the line-feed flag go to the API together in this one guarded call.
            UInt32 result = m_PrinterApi.PrintText(DeviceId, strText, bAddLF);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrintText() End");
        }

        /// <summary>
        /// Runs the same text check as the plain overload plus a null check on the font settings.
        /// The settings become a FontSettingsData structure through Get before the flag is taken,
        /// so the conversion runs outside the exclusive section.
        /// </summary>
        public void PrintText(string strText, PrintFontSettings printFont, bool bAddLF = false)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrintText() Start");

            if (string.IsNullOrEmpty(strText))
            {
                throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER, "strText is null or empty.");
            }

            if (printFont == null)
            {
                throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER, "printFont is null.");
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("strText : {0}", strText));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("printFont : {0}", printFont));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("bAddLF : {0}", bAddLF));

            // The structure is built once and passed by value into the API call below.
            DeviceInterop.FontSettingsData stFontSetting = printFont.Get();

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.PrintTextWithFont(DeviceId, strText, stFontSetting, bAddLF);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrintText() End");
        }

        /// <summary>
        /// Validates in order: empty path, file absent on disk, null settings. Each check throws
        /// RESULT_INVALIDPARAMETER with its own message, so the message shows which check failed.
        /// </summary>
        public void PrintImageFromPath(string strImageFilePath, PrintImageSettings printImage)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrintImageFromPath() Start");

            if (string.IsNullOrEmpty(strImageFilePath))
            {
                throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER, "strImageFilePath is null or empty.");
            }

            // File.Exists also returns false for a directory path, so a folder name fails here
            // with the "does not exist" message.
            if (!File.Exists(strImageFilePath))
            {
                throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER, "strImageFilePath does not exist.");
            }

            if (printImage == null)
            {
                throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER, "printImage is null.");
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("strImageFilePath : {0}", strImageFilePath));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("printImage : {0}", printImage));

            // Converts the image settings into an ImageSettingsData structure before the exclusive
            // section.
            DeviceInterop.ImageSettingsData stImageSetting = printImage.Get();

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.PrintImageFromPath(DeviceId, strImageFilePath, stImageSetting);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrintImageFromPath() End");
        }

        /// <summary>
        /// Prints barcode data. An empty string and a null settings object are each rejected first,
        /// in that order, with RESULT_INVALIDPARAMETER.
        /// </summary>
        public void PrintBarcode(string strBrcText, PrintBarcodeSettings printBarcode)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrintBarcode() Start");

            if (string.IsNullOrEmpty(strBrcText))
            {
                throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER, "strBrcText is null or empty.");
            }

            if (printBarcode == null)
            {
                throw new RaldeRioAPIWrapException(RaldeRioAPIWrapException.RaldeRioAPIWrapError.RESULT_INVALIDPARAMETER, "printBarcode is null.");
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("strBrcText : {0}", strBrcText));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("printBarcode : {0}", printBarcode));

            // The barcode settings are turned into their interop structure before the flag is
            // taken, in the same way as the font and image settings above.
            DeviceInterop.BarcodeSettingsData stBarcode = printBarcode.Get();

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.PrintBarcode(DeviceId, strBrcText, stBarcode);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.PrintBarcode() End");
        }

        /// <summary>
        /// Sends the image mode and threshold unchanged. The threshold is a byte, so it can only be
        /// 0 through 255, and this method adds no narrower check.
        /// </summary>
        public void SetGrModeToBlackWhite(PrintImageSettings.ImageGRMode imgGrModeType, byte bThreshold)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.SetGrModeToBlackWhite() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("imgGrModeType : {0}", imgGrModeType));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("bThreshold : {0}", bThreshold));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.SetImageMode(DeviceId, imgGrModeType, bThreshold);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.SetGrModeToBlackWhite() End");
        }

        /// <summary>
        /// Passes the roll flag unchanged. Whatever the device does with true or false is reported
        /// only through the result code.
        /// </summary>
        public void SetPageModeToRoll(bool bRollMode)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.SetPageModeToRoll() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("bRollMode : {0}", bRollMode));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.SetPageModeToRoll(DeviceId, bRollMode);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.SetPageModeToRoll() End");
        }

        /// <summary>
        /// Writes the graphics top margin with no range check here. GetGraphicsTopMargin reads the
        /// same setting back.
        /// </summary>
        public void SetGraphicsTopMargin(UInt32 uiTopMargin)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.SetGraphicsTopMargin() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("uiTopMargin : {0}", uiTopMargin));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.SetGraphicsTopMargin(DeviceId, uiTopMargin);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.SetGraphicsTopMargin() End");
        }

        /// <summary>
        /// The margin starts at 0 and is filled by reference. The value is returned in the same
        /// units the setter takes.
        /// </summary>
        public UInt32 GetGraphicsTopMargin()
        {
            UInt32 uiTopMargin = 0;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetGraphicsTopMargin() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.GetGraphicsTopMargin(DeviceId, ref uiTopMargin);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("uiTopMargin : {0}", uiTopMargin));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.GetGraphicsTopMargin() End");

            return uiTopMargin;
        }

        /// <summary>
        /// Reads the read timeout by reference, starting from 0. CommSetReadTimeout writes the same
        /// setting.
        /// </summary>
        public UInt32 CommGetReadTimeout()
        {
            UInt32 uiReadTimeout = 0;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommGetReadTimeout() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.GetReadTimeout(DeviceId, ref uiReadTimeout);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("uiReadTimeout : {0}", uiReadTimeout));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommGetReadTimeout() End");

            return uiReadTimeout;
        }

        /// <summary>
        /// Passes the timeout unchanged, zero included. What zero means is left to the device.
        /// </summary>
        public void CommSetReadTimeout(UInt32 uiRTimeout)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommSetReadTimeout() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("uiRTimeout : {0}", uiRTimeout));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.SetReadTimeout(DeviceId, uiRTimeout);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommSetReadTimeout() End");
        }

        /// <summary>
        /// Reads the write timeout by reference, starting from 0. CommSetWriteTimeout writes the
        /// same setting.
        /// </summary>
        public UInt32 CommGetWriteTimeout()
        {
            UInt32 uiWriteTimeout = 0;

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommGetWriteTimeout() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.GetWriteTimeout(DeviceId, ref uiWriteTimeout);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("uiWriteTimeout : {0}", uiWriteTimeout));
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommGetWriteTimeout() End");

            return uiWriteTimeout;
        }

        /// <summary>
        /// Passes the write timeout unchanged, with no range check here.
        /// </summary>
        public void CommSetWriteTimeout(UInt32 uiWTimeout)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommSetWriteTimeout() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("uiWTimeout : {0}", uiWTimeout));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.SetWriteTimeout(DeviceId, uiWTimeout);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommSetWriteTimeout() End");
        }

        /// <summary>
        /// Asks the API to discard buffered incoming data. No argument is needed beyond the handle.
        /// </summary>
        public void CommClearReadBuffer()
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommClearReadBuffer() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.ClearReadBuffer(DeviceId);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommClearReadBuffer() End");
        }

        /// <summary>
        /// Asks the API to discard buffered outgoing data. This is the counterpart of
        /// CommClearReadBuffer.
        /// </summary>
        public void CommClearWriteBuffer()
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommClearWriteBuffer() Start");

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.ClearWriteBuffer(DeviceId);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.CommClearWriteBuffer() End");
        }

        /// <summary>
        /// The feed count is passed unchanged, zero included, and the device decides what counts as
        /// valid.
        /// </summary>
        public void Feed(UInt32 nFeeds)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Feed() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("nFeeds : {0}", nFeeds));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.Feed(DeviceId, nFeeds);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Feed() End");
        }

        /// <summary>
        /// Passes the chosen CutType to CutPaper; with CUT_PARTIAL the Korean comment on the enum
        /// says some paper is left attached.
        /// </summary>
        public void Cut(CutType cuttype)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Cut() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("cuttype : {0}", cuttype));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.CutPaper(DeviceId, cuttype);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Cut() End");
        }

        /// <summary>
        /// Moves the paper out of the device or back inside it, depending on the EjectType passed.
        /// </summary>
        public void Eject(EjectType ejtype)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Eject() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("ejtype : {0}", ejtype));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.Eject(DeviceId, ejtype);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Eject() End");
        }

        /// <summary>
        /// Same operation as Eject, with a millisecond limit passed to the API alongside the eject
        /// type.
        /// </summary>
        public void EjectWithTimeout(EjectType ejtype, uint timeOutms)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.EjectWithTimeout() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("timeOutms : {0}", timeOutms));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.EjectWithTimeout(DeviceId, ejtype, timeOutms);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.EjectWithTimeout() End");
        }

        /// <summary>
        /// The distance is passed unchanged to the API.
        /// </summary>
        public void Present(UInt32 presentMM)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Present() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("presentMM : {0}", presentMM));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.Present(DeviceId, presentMM);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Present() End");
        }

        /// <summary>
        /// Stops the paper at the print or the cut position, depending on the PaperAlignType
        /// passed.
        /// </summary>
        public void Align(PaperAlignType aligntype)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Align() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("aligntype : {0}", aligntype));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.AlignPaper(DeviceId, aligntype);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }

            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.Align() End");
        }

        /// <summary>
        /// Chooses the drawer with CashDrawerType and passes the two timing values unchanged. A
        /// rejected code throws in the same way as in the other methods.
        /// </summary>
        public void OpenCashDrawer(CashDrawerType cashDrawertype, UInt32 timeOn, UInt32 timeOff)
        {
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.FuncTrace, "RaldeRioDevice.OpenCashDrawer() Start");
            TraceLog.Write(TraceLog.GetLogger(), TraceLog.ValueTrace, string.Format("cashDrawertype : {0}", cashDrawertype));

            SpinWait.SpinUntil(TryEnterWorkingState);
            UInt32 result = m_PrinterApi.OpenCashDrawer(DeviceId, cashDrawertype, timeOn, timeOff);
            Interlocked.Exchange(ref m_DWorkingState, 0);

            if (!RaldeRioAPIWrapException.CheckResult(result))
            {
                RaldeRioAPIWrapException commException = new RaldeRioAPIWrapException(result);
                throw commException;
            }
        }

        /// <summary>
        /// Shows the current handle; for example, handle 5 gives "RaldeRioDevice HANDLE : 5", and
        /// after a successful Terminate it shows 0.
        /// </summary>
        public override string ToString()
        {
            return "RaldeRioDevice" + string.Format(" HANDLE : {0}", this.DeviceId);
        }

        /// <summary>
        /// Returns COMPort.LookUp for the difference key minus offset; for example, key 12 and
        /// offset 5 look up index 7.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string DecodeString(int key, int offset, int key1, int key2)
        {
            return COMPort.LookUp(key - offset);
        }

        #endregion
    }
}
