using System.Drawing.Printing;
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
            using (CustomPrintDocument document = new CustomPrintDocument())
            {
                document.PrinterSettings.PrinterName = m_settingsManager.CommunicationsSettings.PrinterName;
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
