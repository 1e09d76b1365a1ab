using System;
using App.Printing;

namespace Custom.RaldeRioAPI
{
    /// <summary>
    /// Represents a printer installed in the operating system.
    /// </summary>
    public class PrinterInfo
    {
        internal PrinterInfo(DeviceInterop.RecordData data)
        {
            PrinterName = data.Name;
        }

        /// <summary>
        /// Gets the installed printer name, as <see cref="RaldeRioAPIWrap.OpenInstalledPrinter"/> takes it.
        /// </summary>
        public string PrinterName { get; private set; }

        public override string ToString()
        {
            return "Printer Name = " + PrinterName;
        }
    }
}
