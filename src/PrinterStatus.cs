using System;
using App.Printing;

namespace Custom.RaldeRioAPI
{
    /// <summary>
    /// Printer status word and counters, as read by <see cref="RaldeRioDevice.GetPrinterFullStatus"/>.
    /// </summary>
    public class PrinterStatus
    {
        internal PrinterStatus(DeviceInterop.CounterBlock counters, uint status)
        {
            Status = status;
            LinesPrinted = counters.Slot0;
            Cuts = counters.Slot1;
            Feeds = counters.Slot2;
            Ejects = counters.Slot3;
            Presents = counters.Slot4;
            DrawerOpenings = counters.Slot5;
            Barcodes = counters.Slot6;
            Images = counters.Slot7;
        }

        /// <summary>Gets the status word (0: ready).</summary>
        public uint Status { get; private set; }
        /// <summary>Gets the number of texts printed.</summary>
        public uint LinesPrinted { get; private set; }
        /// <summary>Gets the number of cuts.</summary>
        public uint Cuts { get; private set; }
        /// <summary>Gets the number of feeds.</summary>
        public uint Feeds { get; private set; }
        /// <summary>Gets the number of ejects.</summary>
        public uint Ejects { get; private set; }
        /// <summary>Gets the number of presents.</summary>
        public uint Presents { get; private set; }
        /// <summary>Gets the number of cash drawer openings.</summary>
        public uint DrawerOpenings { get; private set; }
        /// <summary>Gets the number of barcodes printed.</summary>
        public uint Barcodes { get; private set; }
        /// <summary>Gets the number of images printed.</summary>
        public uint Images { get; private set; }

        public override string ToString()
        {
            return "Status = 0x" + Status.ToString("X") + "\r\n" +
                "Lines Printed = " + LinesPrinted + "\r\n" +
                "Cuts = " + Cuts + "\r\n" +
                "Feeds = " + Feeds + "\r\n" +
                "Ejects = " + Ejects + "\r\n" +
                "Presents = " + Presents + "\r\n" +
                "Drawer Openings = " + DrawerOpenings + "\r\n" +
                "Barcodes = " + Barcodes + "\r\n" +
                "Images = " + Images;
        }
    }
}
