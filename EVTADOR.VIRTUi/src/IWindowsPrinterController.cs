namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// Defines the behaviors of the Virtui Windows Printer Controller.
    /// </summary>
    public interface IWindowsPrinterController
    {
        /// <summary>
        /// Prints the ticket.
        /// </summary>
        /// <param name="ticketText">The ticket text.</param>
        void PrintTicket(string ticketText);
    }
}
