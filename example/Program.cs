/*
 * Console example that starts the wrapper with function-level logging into a logs folder beside
 * the executable, prints the wrapper and hardware library versions, and lists the installed, USB,
 * Ethernet and COM printers. Given at least two arguments, it opens the printer named by kind and
 * address, prints a text, feeds, cuts and shows the status, and terminates the device even when a
 * step throws. Wrapper and argument errors print a message and return 1. Once the wrapper has been
 * built, DeInitLibrary runs on every way out.
 */
using System;
using System.IO;
using Custom.RaldeRioAPI;

namespace Example
{
    /// <summary>
    /// Lists the printers, then opens the one given on the command line and prints a text on it.
    /// Usage: Example [PRINTER name | USB vid:pid | ETH ip:port | COM port] [text]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string logFolder = Path.Combine(AppContext.BaseDirectory, "logs");
            // Starts as null so the finally block's null check skips DeInitLibrary when the
            // constructor itself throws.
            RaldeRioAPIWrap wrapper = null;
            try
            {
                wrapper = new RaldeRioAPIWrap(RaldeRioAPIWrap.CcwLogVerbosity.CCW_LOG_FUNCTIONS, logFolder);
                // If InitLibrary throws, the wrapper already exists, so the finally block still
                // calls DeInitLibrary.
                wrapper.InitLibrary();
                Console.WriteLine("Wrapper version: " + wrapper.GetAPIVersion());
                Console.WriteLine("Hardware library version: " + wrapper.GetAPIVersionHwLibrary());

                foreach (PrinterInfo printer in wrapper.EnumInstalledPrinters())
                    Console.WriteLine("Installed printer: " + printer.PrinterName);
                foreach (USBDevice usb in wrapper.EnumUSBDevices())
                    Console.WriteLine("USB printer: " + usb.VID.ToString("X4") + ":" + usb.PID.ToString("X4") + " " + usb.PrinterName);
                foreach (ETHDevice eth in wrapper.EnumETHDevices(1000))
                    Console.WriteLine("Ethernet printer: " + eth.IPAddress + ":" + eth.IPPort + " " + eth.DeviceName);
                foreach (COMPort com in wrapper.EnumCOMPorts())
                    Console.WriteLine("COM printer: " + com.Port);

                // With fewer than two arguments the run only lists printers and returns 0.
                if (args.Length >= 2)
                {
                    // The kind is upper-cased so usb, Usb and USB all match the switch in Open.
                    RaldeRioDevice device = Open(wrapper, args[0].ToUpperInvariant(), args[1]);
                    // The try/finally makes sure Terminate runs even if a print, feed, cut or
                    // status call throws.
                    try
                    {
                        Console.WriteLine("Opened " + args[0] + " " + args[1] + ": model " + device.GetInfoDeviceModel()
                            + ", firmware " + device.GetInfoFirmwareVersion() + ", ready " + device.PrinterIsReady());
                        device.PrintText(args.Length > 2 ? args[2] : "Hello from RaldeRioAPI", true);
                        device.Feed(3);
                        device.Cut(RaldeRioDevice.CutType.CUT_TOTAL);
                        Console.WriteLine("Status after printing:\n" + device.GetPrinterFullStatus());
                    }
                    finally
                    {
                        device.Terminate();
                    }
                }

                Console.WriteLine("Log folder: " + logFolder);
                return 0;
            }
            catch (RaldeRioAPIWrapException ex)
            {
                Console.Error.WriteLine("Error: " + ex.ErrorDescription);
                return 1;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is OverflowException)
            {
                // a command line the example can't read: an address without its colon, a number that isn't one, an unknown kind
                Console.Error.WriteLine("Error: " + ex.Message);
                return 1;
            }
            finally
            {
                // This runs after either catch and after the success return. Exceptions of other
                // kinds still propagate, but only after this call.
                wrapper?.DeInitLibrary();
            }
        }

        private static RaldeRioDevice Open(RaldeRioAPIWrap wrapper, string kind, string address)
        {
            // LastIndexOf gives -1 when there is no colon. An address with several colons is split
            // at the last one.
            int colon = address.LastIndexOf(':');
            switch (kind)
            {
                case "PRINTER":
                    return wrapper.OpenInstalledPrinter(address);
                case "USB":
                    // For "1A2B:3C4D", colon is 4, so vid is 0x1A2B and pid is 0x3C4D. With no
                    // colon, Substring(0, -1) throws ArgumentOutOfRangeException, which Main
                    // catches as an ArgumentException. "FFFF" parses to -1, and "10000" throws
                    // OverflowException.
                    short vid = Convert.ToInt16(address.Substring(0, colon), 16);
                    short pid = Convert.ToInt16(address.Substring(colon + 1), 16);
                    // a USBDevice made here has the default vendor: only for that vendor may it stand for one not listed
                    USBDevice usb = Array.Find(wrapper.EnumUSBDevices(), u => u.VID == vid && u.PID == pid) ?? new USBDevice { PID = pid };
                    // A listed match always passes, because Find compared its VID.
                    if (usb.VID != vid)
                        throw new ArgumentException("No USB printer " + address + " found");
                    return wrapper.OpenPrinterUSB(usb);
                case "ETH":
                    // Without a colon the one-argument overload is used. A port of "-1" throws
                    // OverflowException and "abc" throws FormatException, and Main catches both.
                    return colon < 0 ? wrapper.OpenPrinterETH(address) :
                        wrapper.OpenPrinterETH(address.Substring(0, colon), uint.Parse(address.Substring(colon + 1)));
                case "COM":
                    return wrapper.OpenPrinterCOM(address);
                default:
                    throw new ArgumentException("Unknown printer kind " + kind + ": use PRINTER, USB, ETH or COM");
            }
        }
    }
}
