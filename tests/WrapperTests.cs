/*
 * Runs the printer wrapper end to end against a device table written next to the test binaries.
 * Each instance writes that table with an OUTPUT line naming its own temporary folder, then
 * creates and initialises a wrapper. Whatever a device prints is read back as text from
 * "<name>.txt" in that folder. Expected failures go through Refused, which checks the error code
 * carried by RaldeRioAPIWrapException. xUnit builds a new instance for every Fact and calls
 * Dispose afterwards, which deinitialises the library and deletes the folder.
 */
using System;
using System.IO;
using Custom.RaldeRioAPI;
using Xunit;
using Error = Custom.RaldeRioAPI.RaldeRioAPIWrapException.RaldeRioAPIWrapError;

// The hardware library and the logger are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Custom.RaldeRioAPI.Tests
{
    /// <summary>
    /// The wrapper as a caller uses it, over the stand-ins of stubs/ and a device file of its own.
    /// </summary>
    public sealed class WrapperTests : IDisposable
    {
        /// <summary>
        /// One device per row, with columns as the assertions below read them: transport, address,
        /// a third field (serial, MAC or baud rate), output name, model, firmware, resolution,
        /// print width and status. For example, the ETH row yields model RR-58, firmware 1.10, 180
        /// dpi and a 384-dot width, while the COM row's 0x8 status comes back as 8 and makes that
        /// printer not ready.
        /// </summary>
        private const string Devices =
            "PRINTER Office            -                 office  RR-80  1.20 203 576 0\n" +
            "USB     0DD4:0205         SN0001            counter RR-80  2.01 203 576 0\n" +
            "ETH     127.0.0.1:9100    00:11:22:33:44:55 kitchen RR-58  1.10 180 384 0\n" +
            "COM     COM1              19200             kiosk   RR-112 1.05 300 832 0x8\n";

        /// <summary>
        /// A GUID in the name keeps each instance's output apart from every other run. The folder
        /// is not created here: WriteFile creates it on demand, and Dispose deletes it only if it
        /// exists.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "RaldeRioAPI.Tests." + Guid.NewGuid().ToString("N"));
        private readonly RaldeRioAPIWrap wrapper;

        public WrapperTests()
        {
            // Every constructor overwrites this one fixed path, so it is written before the
            // wrapper is created and initialised, since each test's expected output depends on the
            // OUTPUT folder named here.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "RaldeRioAPI.devices"), Devices + "OUTPUT " + folder + "\n");
            wrapper = new RaldeRioAPIWrap();
            wrapper.InitLibrary();
        }

        public void Dispose()
        {
            // The recursive delete removes printed output, written input files and any log folders
            // together.
            wrapper.DeInitLibrary();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        /// <summary>
        /// Returns all text sent to the device whose name column matches, e.g. "office" for the
        /// installed printer "Office". It throws if that file was never written.
        /// </summary>
        private string Printed(string name)
        {
            return File.ReadAllText(Path.Combine(folder, name + ".txt"));
        }

        /// <summary>
        /// Creates the folder if needed and overwrites any existing file, returning the full path
        /// to hand to the wrapper.
        /// </summary>
        private string WriteFile(string name, string content)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Fails unless the call throws exactly RaldeRioAPIWrapException (Assert.Throws rejects
        /// subclasses and other types), then compares its ErrorCode.
        /// </summary>
        private static void Refused(Error code, Action call)
        {
            Assert.Equal(code, Assert.Throws<RaldeRioAPIWrapException>(call).ErrorCode);
        }

        [Fact]
        public void InitLibraryAndDeInitLibrary()
        {
            // A wrapper that was never initialised is refused, while the shared one sees exactly
            // one installed printer.
            Refused(Error.ERR_LIBRARY_NOTINIZIALIZED, () => new RaldeRioAPIWrap().EnumInstalledPrinters());
            Assert.Single(wrapper.EnumInstalledPrinters());
            // The same instance can be deinitialised, refused, and then initialised again to work
            // as before.
            wrapper.DeInitLibrary();
            Refused(Error.ERR_LIBRARY_NOTINIZIALIZED, () => wrapper.EnumUSBDevices());
            wrapper.InitLibrary();
            Assert.Single(wrapper.EnumUSBDevices());
        }

        [Fact]
        public void Versions()
        {
            // The wrapper's version string must equal its assembly version, separate from the
            // hardware library's own version.
            Assert.Equal(typeof(RaldeRioAPIWrap).Assembly.GetName().Version.ToString(), wrapper.GetAPIVersion());
            Assert.Equal("1.1", wrapper.GetAPIVersionHwLibrary());
        }

        [Fact]
        public void GetVariableAndSetVariable()
        {
            RaldeRioDevice device = wrapper.OpenInstalledPrinter("Office");
            // A null device reads a library-wide variable, returned here as a uint.
            Assert.Equal(0x0101u, wrapper.GetVariable(null, "API_VERSION"));
            // A value set through the null device reads back the same through an open device as
            // through null.
            foreach (string name in new[] { "AUTO_RECONNECT", "STATUS_CHECK" })
            {
                wrapper.SetVariable(null, name, true);
                Assert.Equal(true, wrapper.GetVariable(device, name));
                wrapper.SetVariable(null, name, false);
                Assert.Equal(false, wrapper.GetVariable(null, name));
            }

            // Variable access is refused, just like enumeration, before InitLibrary.
            RaldeRioAPIWrap notStarted = new RaldeRioAPIWrap();
            Refused(Error.ERR_LIBRARY_NOTINIZIALIZED, () => notStarted.GetVariable(null, "API_VERSION"));
            Refused(Error.ERR_LIBRARY_NOTINIZIALIZED, () => notStarted.SetVariable(null, "STATUS_CHECK", true));
        }

        [Fact]
        public void BinFileToPrintSpooler()
        {
            string file = WriteFile("job.bin", "RAW JOB\n");
            // Raw file bytes reach the "office" output unchanged; the job name does not appear in
            // it.
            wrapper.BinFileToPrintSpooler("Office", file, "job");
            Assert.Equal("RAW JOB\n", Printed("office"));
            // A blank name or a missing file counts as an invalid parameter, whereas a well-formed
            // but unknown printer name gives a different error.
            Refused(Error.RESULT_INVALIDPARAMETER, () => wrapper.BinFileToPrintSpooler(" ", file, "job"));
            Refused(Error.RESULT_INVALIDPARAMETER, () => wrapper.BinFileToPrintSpooler("Office", file + ".missing", "job"));
            Refused(Error.RESULT_PRINTERNOTEXISTERROR, () => wrapper.BinFileToPrintSpooler("Nowhere", file, "job"));
        }

        [Fact]
        public void InstalledPrinters()
        {
            PrinterInfo printer = Assert.Single(wrapper.EnumInstalledPrinters());
            Assert.Equal("Office", printer.PrinterName);
            RaldeRioDevice device = wrapper.OpenInstalledPrinter(printer.PrinterName);
            Assert.Equal("1.20", device.GetInfoFirmwareVersion());
            // Opening a printer that is still open is refused; an empty name is invalid, while an
            // unknown one does not exist.
            Refused(Error.RESULT_DEVICEALREADYOPENERROR, () => wrapper.OpenInstalledPrinter("Office"));
            Refused(Error.RESULT_PRINTERNOTEXISTERROR, () => wrapper.OpenInstalledPrinter("Nowhere"));
            Refused(Error.RESULT_INVALIDPARAMETER, () => wrapper.OpenInstalledPrinter(""));
        }

        [Fact]
        public void USBPrinters()
        {
            USBDevice usb = Assert.Single(wrapper.EnumUSBDevices());
            // VID and PID come back as short values parsed from the table's address column.
            Assert.Equal(new object[] { (short)0x0DD4, (short)0x0205, "SN0001", "counter" },
                new object[] { usb.VID, usb.PID, usb.SerialNumber, usb.PrinterName });
            Assert.Equal("2.01", wrapper.OpenPrinterUSB(usb).GetInfoFirmwareVersion());
            // A device with only a PID matching nothing does not exist, whereas a default
            // USBDevice is rejected as invalid.
            Refused(Error.RESULT_PRINTERNOTEXISTERROR, () => wrapper.OpenPrinterUSB(new USBDevice { PID = 0x0999 }));
            Refused(Error.RESULT_INVALIDPARAMETER, () => wrapper.OpenPrinterUSB(new USBDevice()));
        }

        [Fact]
        public void EthernetPrinters()
        {
            ETHDevice eth = Assert.Single(wrapper.EnumETHDevices(100));
            // The port is compared as a uint, 9100, taken from the address after the colon.
            Assert.Equal(new object[] { "127.0.0.1", 9100u, "00:11:22:33:44:55", "kitchen" },
                new object[] { eth.IPAddress, eth.IPPort, eth.MACAddress, eth.DeviceName });
            RaldeRioDevice device = wrapper.OpenPrinterETH(eth.IPAddress, eth.IPPort);
            Assert.Equal("1.10", device.GetInfoFirmwareVersion());
            // The device is closed before the same printer is opened again through the ETHDevice
            // overload.
            device.Terminate();
            Assert.Equal("1.10", wrapper.OpenPrinterETH(eth).GetInfoFirmwareVersion());
            // The right address on the wrong port counts as a printer that does not exist.
            Refused(Error.RESULT_PRINTERNOTEXISTERROR, () => wrapper.OpenPrinterETH(eth.IPAddress, 9101));
        }

        [Fact]
        public void COMPrinters()
        {
            COMPort port = Assert.Single(wrapper.EnumCOMPorts());
            Assert.Equal("COM1", port.Port);
            // The table's baud field shows up in ToString as a baud-rate constant.
            Assert.Contains("COM_BAUDRATE_19200", port.ToString());
            RaldeRioDevice device = wrapper.OpenPrinterCOM("COM1");
            Assert.Equal("1.05", device.GetInfoFirmwareVersion());
            device.Terminate();
            Assert.Equal("1.05", wrapper.OpenPrinterCOM(port).GetInfoFirmwareVersion());
            Refused(Error.RESULT_PRINTERNOTEXISTERROR, () => wrapper.OpenPrinterCOM("COM9"));
        }

        [Fact]
        public void DeviceInformation()
        {
            // One device per transport, in table order. OpenPrinterETH given only the address
            // still reaches the printer listening on 9100.
            RaldeRioDevice[] devices = { wrapper.OpenInstalledPrinter("Office"), wrapper.OpenPrinterUSB(wrapper.EnumUSBDevices()[0]),
                wrapper.OpenPrinterETH("127.0.0.1"), wrapper.OpenPrinterCOM("COM1") };
            // The installed printer reports COMMTYPE_OTHER rather than one of the transport types.
            Assert.Equal(new[] { RaldeRioDevice.CommunicationPortType.COMMTYPE_OTHER, RaldeRioDevice.CommunicationPortType.COMMTYPE_USB,
                RaldeRioDevice.CommunicationPortType.COMMTYPE_NET, RaldeRioDevice.CommunicationPortType.COMMTYPE_COM },
                Array.ConvertAll(devices, d => d.GetCapCommPortType()));
            Assert.Equal(new[] { "RR-80", "RR-80", "RR-58", "RR-112" }, Array.ConvertAll(devices, d => d.GetInfoDeviceModel()));
            Assert.Equal(new[] { 203u, 203u, 180u, 300u }, Array.ConvertAll(devices, d => d.GetCapPrinterResolution()));
            Assert.True(devices[2].GetCapPrintAvailable());
        }

        [Fact]
        public void PrintWidth()
        {
            RaldeRioDevice device = wrapper.OpenPrinterETH("127.0.0.1");
            // The starting width equals the table's 384 column.
            Assert.Equal(384u, device.GetCapPrintWidth());
            device.SetCapPrintWidth(300);
            Assert.Equal(300u, device.GetCapPrintWidth());
            // Both 0 and 385 (one above the table width) are refused, and a refused call leaves
            // the earlier 300 in place.
            Refused(Error.RESULT_INVALIDPARAMETER, () => device.SetCapPrintWidth(0));
            Refused(Error.RESULT_INVALIDPARAMETER, () => device.SetCapPrintWidth(385));
            Assert.Equal(300u, device.GetCapPrintWidth());
        }

        [Fact]
        public void Status()
        {
            RaldeRioDevice ready = wrapper.OpenInstalledPrinter("Office");
            RaldeRioDevice busy = wrapper.OpenPrinterCOM("COM1");
            // Status column 0 makes Office ready, while COM1's 0x8 makes it not ready and is
            // returned unchanged as Status.
            Assert.True(ready.PrinterIsReady());
            Assert.False(busy.PrinterIsReady());
            Assert.Equal(8u, busy.GetPrinterFullStatus().Status);

            ready.PrintText("a", true);
            ready.PrintText("b", true);
            ready.Feed(1);
            ready.Cut(RaldeRioDevice.CutType.CUT_TOTAL);
            ready.OpenCashDrawer(RaldeRioDevice.CashDrawerType.CASH_DRAWER_1, 50, 50);
            PrinterStatus status = ready.GetPrinterFullStatus();
            // Counters reflect only the calls above: two text lines ended with a newline, one cut,
            // one feed and one drawer opening, with the rest zero.
            Assert.Equal(new uint[] { 0, 2, 1, 1, 0, 0, 1, 0, 0 }, new[] { status.Status, status.LinesPrinted, status.Cuts,
                status.Feeds, status.Ejects, status.Presents, status.DrawerOpenings, status.Barcodes, status.Images });
        }

        [Fact]
        public void PrintText()
        {
            RaldeRioDevice device = wrapper.OpenInstalledPrinter("Office");
            // Without the newline flag no line break is added, so "Total: " and the next text join
            // on one line. The euro sign checks that non-ASCII text survives.
            device.PrintText("Total: ");
            device.PrintText("12.50 €", true);
            device.PrintText("Thank you", new PrintFontSettings { Justification = PrintFontSettings.FontJustification.FONT_JUST_CENTER }, true);
            // Centre justification leaves no trace in the text output.
            Assert.Equal("Total: 12.50 €\nThank you\n", Printed("office"));
            Refused(Error.RESULT_INVALIDPARAMETER, () => device.PrintText(""));
            // Null font settings are refused just like an empty string.
            Refused(Error.RESULT_INVALIDPARAMETER, () => device.PrintText("x", null));
        }

        [Fact]
        public void PrintImageFromPath()
        {
            RaldeRioDevice device = wrapper.OpenInstalledPrinter("Office");
            string image = WriteFile("logo.bmp", "BM0123");
            device.PrintImageFromPath(image, new PrintImageSettings { Alignment = PrintImageSettings.ImageAlign.IMAGE_ALIGN_RIGHT, OffsetX = 4 });
            // StartsWith is used because further fields follow on the line. Here bytes=6 is the
            // length of "BM0123", and the offset X of 4 shows up as "offset=4,0".
            Assert.StartsWith("[IMAGE " + image + " bytes=6 align=2 scale=0 offset=4,0 ", Printed("office"));
            Refused(Error.RESULT_INVALIDPARAMETER, () => device.PrintImageFromPath(image + ".missing", new PrintImageSettings()));
        }

        [Fact]
        public void PrintBarcode()
        {
            RaldeRioDevice device = wrapper.OpenPrinterETH("127.0.0.1");
            device.PrintBarcode("4006381333931", new PrintBarcodeSettings { Symbology = PrintBarcodeSettings.BarcodeType.BARCODE_TYPE_EAN13 });
            // Fields not set in PrintBarcodeSettings appear with their defaults, e.g. width=200
            // and height=100.
            Assert.Equal("[BARCODE type=2 4006381333931 width=200 height=100 rotation=0 align=0 hri=2]\n", Printed("kitchen"));
            // A symbology value outside the enum is unsupported, and a width of 385, one above
            // this printer's 384 dots, gives the width error.
            Refused(Error.RESULT_BARCODEUNSUPPORTEDERROR, () => device.PrintBarcode("1", new PrintBarcodeSettings { Symbology = (PrintBarcodeSettings.BarcodeType)0x40 }));
            Refused(Error.RESULT_BARCODEWIDTHERROR, () => device.PrintBarcode("1", new PrintBarcodeSettings { Width = 385 }));
        }

        [Fact]
        public void GraphicsSettings()
        {
            RaldeRioDevice device = wrapper.OpenInstalledPrinter("Office");
            // Graphics settings made on the device before printing show up at the end of the next
            // image line: grmode=1 for dithering, threshold 100, roll=1 and the top margin.
            device.SetGrModeToBlackWhite(PrintImageSettings.ImageGRMode.IMAGE_GR_MODE_DITHERING, 100);
            device.SetPageModeToRoll(true);
            device.SetGraphicsTopMargin(12);
            Assert.Equal(12u, device.GetGraphicsTopMargin());
            device.PrintImageFromPath(WriteFile("logo.bmp", "BM"), new PrintImageSettings());
            Assert.EndsWith(" grmode=1 threshold=100 roll=1 topmargin=12]\n", Printed("office"));
        }

        [Fact]
        public void Communication()
        {
            RaldeRioDevice device = wrapper.OpenPrinterCOM("COM1");
            // Timeouts read back exactly as set, and each buffer clear writes its own marker line
            // to the kiosk output.
            device.CommSetReadTimeout(1500);
            device.CommSetWriteTimeout(2500);
            Assert.Equal(new[] { 1500u, 2500u }, new[] { device.CommGetReadTimeout(), device.CommGetWriteTimeout() });
            device.CommClearReadBuffer();
            device.CommClearWriteBuffer();
            Assert.Equal("[CLEAR READ BUFFER]\n[CLEAR WRITE BUFFER]\n", Printed("kiosk"));
        }

        [Fact]
        public void Paper()
        {
            RaldeRioDevice device = wrapper.OpenPrinterUSB(wrapper.EnumUSBDevices()[0]);
            // This text has no newline flag, yet the output shows a line break before the feed
            // marker.
            device.PrintText("open line");
            device.Feed(2);
            device.Cut(RaldeRioDevice.CutType.CUT_PARTIAL);
            device.Eject(RaldeRioDevice.EjectType.EJ_RETRACT);
            device.EjectWithTimeout(RaldeRioDevice.EjectType.EJ_EJECT, 500);
            device.Present(30);
            device.Align(RaldeRioDevice.PaperAlignType.PALIGN_CUT);
            // Every paper command writes one bracketed line, in call order, including the timeout
            // and the millimetre length passed in.
            Assert.Equal("open line\n[FEED 2]\n[CUT PARTIAL]\n[RETRACT]\n[EJECT timeout=500]\n[PRESENT 30 mm]\n[ALIGN CUT]\n", Printed("counter"));
        }

        [Fact]
        public void OpenCashDrawer()
        {
            RaldeRioDevice device = wrapper.OpenInstalledPrinter("Office");
            // The drawer number and the on and off times appear exactly as given.
            device.OpenCashDrawer(RaldeRioDevice.CashDrawerType.CASH_DRAWER_2, 100, 200);
            Assert.Equal("[CASH DRAWER 2 on=100 off=200]\n", Printed("office"));
        }

        [Fact]
        public void Terminate()
        {
            RaldeRioDevice device = wrapper.OpenInstalledPrinter("Office");
            device.Terminate();
            // After Terminate the handle is refused as an invalid device id, a second Terminate
            // does not throw, and the printer can be opened anew.
            Refused(Error.RESULT_INVALIDDEVICEID, () => device.PrintText("late"));
            device.Terminate();
            Assert.Equal("RR-80", wrapper.OpenInstalledPrinter("Office").GetInfoDeviceModel());
        }

        [Fact]
        public void Logging()
        {
            // Both log folders sit inside the instance folder, so Dispose removes them.
            string logs = Path.Combine(folder, "logs"), quiet = Path.Combine(folder, "quiet");
            RaldeRioAPIWrap logged = new RaldeRioAPIWrap(RaldeRioAPIWrap.CcwLogVerbosity.CCW_LOG_INFO, logs);
            logged.InitLibrary();
            logged.OpenInstalledPrinter("Office").Terminate();
            // INFO verbosity writes exactly one RaldeRioAPIWrap_*.log file, which holds the INFO
            // entry but no FUNCTIONS or DEBUG entries.
            string log = File.ReadAllText(Assert.Single(Directory.GetFiles(logs, "RaldeRioAPIWrap_*.log")));
            Assert.Contains("[CCW_LOG_INFO] OpenInstalledPrinter: Office", log);
            Assert.DoesNotContain("CCW_LOG_FUNCTIONS", log);
            Assert.DoesNotContain("CCW_LOG_DEBUG", log);

            // With logging disabled the log folder is never created, even after InitLibrary.
            new RaldeRioAPIWrap(RaldeRioAPIWrap.CcwLogVerbosity.CCW_LOG_DISABLED, quiet).InitLibrary();
            Assert.False(Directory.Exists(quiet));
        }
    }
}
