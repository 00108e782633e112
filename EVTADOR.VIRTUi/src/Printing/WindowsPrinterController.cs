using System;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using EVTADOR.VIRTUi.Settings;

namespace EVTADOR.VIRTUi.Printing
{
    /// <summary>
    /// Prints weigh tickets on the Windows printer named in the communications settings.
    /// </summary>
    public class WindowsPrinterController : IWindowsPrinterController
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ISettingsManager m_settingsManager;

        public WindowsPrinterController(ISettingsManager settingsManager)
        {
            m_settingsManager = settingsManager;
        }

        public void PrintTicket(string ticketText)
        {
            string printerName = m_settingsManager.CommunicationsSettings.PrinterName;
            // Mono's PrinterSettings throws a NullReferenceException for a name that is not installed
            if (printerName.Length > 0 && !PrinterSettings.InstalledPrinters.Cast<string>().Contains(printerName))
            {
                throw new InvalidOperationException("Printer '" + printerName + "' is not installed");
            }
            using (CustomPrintDocument document = new CustomPrintDocument())
            {
                document.PrinterSettings.PrinterName = printerName;
                // tickets arrive on a worker thread: print without a progress dialog
                document.PrintController = new StandardPrintController();
                document.DocumentName = "VIRTUi2 Weigh Ticket";
                document.PrintData = ticketText;
                if (m_logger.IsInfoEnabled) m_logger.Info("Printing ticket on " + document.PrinterSettings.PrinterName);
                document.Print();
            }
        }
    }
}
