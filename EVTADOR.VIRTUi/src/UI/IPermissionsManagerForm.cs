namespace EVTADOR.VIRTUi.UI
{
    /// <summary>
    /// Defines the behavior of the permissions manager form
    /// </summary>
    public interface IPermissionsManagerForm : IDialog
    {
    }
}
