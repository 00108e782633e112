namespace EVTADOR.VIRTUi.UI
{
    /// <summary>
    /// Defines the behavior of the edit permission form
    /// </summary>
    internal interface IEditPermissionForm : IDialog
    {
        /// <summary>
        /// Roles the user picked while the dialog was open; read it after ShowDialog returns.
        /// </summary>
        string[] AllowedRoles { get; }
    }
}
