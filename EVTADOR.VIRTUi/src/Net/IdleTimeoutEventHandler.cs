using System;


namespace EVTADOR.VIRTUi.Net
{
    /// <summary>
    /// Encapsulates event details for an idle timeout.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    public delegate void IdleTimeoutEventHandler(object sender, System.EventArgs e);
}
