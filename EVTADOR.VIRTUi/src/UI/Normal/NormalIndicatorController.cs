/*
 * Provides the main-window controller for the normal indicator view and the factory that builds it
 * from a Castle kernel. The controller wires the view's menu items to named commands through a
 * CommandManager. Each command either opens a modal dialog owned by the view, changes logon state
 * or acts on the indicator. Enable-state callbacks ask the security manager whether a resource or
 * the Administrator role is allowed. The view's own events add minimize-to-tray behaviour and
 * F5–F9 shortcuts. Most services and forms are resolved from the kernel on demand rather than
 * held, and any kernel-resolved form is released in a finally block after its dialog closes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Windows.Forms;
using log4net;
using EVTADOR.Windows.Forms;
using EVTADOR.Windows.Forms.CommandManagement;
using EVTADOR.Windows.Forms.MVC;
using EVTADOR.Windows.Forms.Security;
using EVTADOR.VIRTUi.Scale;
using EVTADOR.VIRTUi.Security;
using EVTADOR.VIRTUi.Settings;
using EVTADOR.VIRTUi.UI;
using EVTADOR.VIRTUi.UI.Configuration;

namespace EVTADOR.VIRTUi.UI.Normal
{
  /// <summary>
  /// Controller for NormalIndicatorView. The base class sets the view first through
  /// SetTypedViewReference, which stores the typed m_view reference. SetViewEventsReference then
  /// reads that reference to hook up commands and events, so it fails with a null m_view if it runs
  /// earlier.
  /// </summary>
  public class NormalIndicatorController : IndicatorControllerBase
  {
    /// <summary>
    /// The logger is named after the declaring class, which MethodInfo.GetCurrentMethod() yields
    /// from inside the static initializer.
    /// </summary>
    private static readonly ILog m_logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Resource identifiers passed to ISecurityManager.IsResourceAllowed by the Update*Command
    /// callbacks to enable or disable the matching menu commands.
    /// </summary>
    const string APP_CONFIGURATION_RESOURCE_ID = "A1";
    const string SCALE_CONFIGURATION_RESOURCE_ID = "A2";
    const string SERVER_COMMUNICATIONS_RESOURCE_ID = "S1";

    CommandManager m_commandManager;
    readonly Castle.MicroKernel.IKernel m_kernel;
    /// <summary>
    /// Copied once in the constructor, so a change to the setting made later is not seen by the
    /// Deactivate handler until a new controller is built.
    /// </summary>
    bool m_minimizeToTray;
    NormalIndicatorView m_view;

    public NormalIndicatorController(Castle.MicroKernel.IKernel kernel, IApplicationSettings appSettings)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering NormalIndicatorController");
      try
      {
        m_kernel = kernel;
        m_minimizeToTray = appSettings.MinimizeToTray;
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting NormalIndicatorController");
      }
    }

    protected override void SetFrontPanelButtonMouseLeaveCursor()
    {
    }

    protected override void SetFrontPanelButtonMouseOverCursor()
    {
    }

    protected override void SetTypedViewReference()
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering SetTypedViewReference");
      try
      {
        // The cast throws if the base assigns a view of another type, so this controller only
        // works with NormalIndicatorView.
        m_view = (NormalIndicatorView)this.ViewWin;
        base.SetTypedViewReference();
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting SetTypedViewReference");
      }
    }

    protected override void SetViewEventsReference()
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering SetViewEventsReference");
      try
      {
        // Commands are bound to m_view's menu items here, which is why m_view must already be set.
        InitializeCommandManagement();

        // With KeyPreview on, the form receives KeyUp before the focused child control, so the
        // F-key shortcuts work wherever focus is.
        m_view.KeyPreview = true;
        m_view.KeyUp += new KeyEventHandler(m_view_KeyUp);
        // When the window is deactivated while minimized and tray mode is on, it is hidden and
        // taken out of the taskbar. Its state is reset to Normal while hidden, so the tray
        // double-click reopens it at normal size.
        m_view.Deactivate += (sender, e) =>
          {
            if (m_view.WindowState == FormWindowState.Minimized && m_minimizeToTray)
            {
              m_view.ShowInTaskbar = false;
              m_view.Hide();
              m_view.WindowState = FormWindowState.Normal;
            }
          };

        // Restores a window hidden by the Deactivate handler: state back to Normal, visible in the
        // taskbar, and shown again.
        m_view.notifyIcon.MouseDoubleClick += (sender, e) =>
          {
            m_view.WindowState = FormWindowState.Normal;
            m_view.ShowInTaskbar = true;
            m_view.Show();
          };

        base.SetViewEventsReference();
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting SetViewEventsReference");
      }
    }

    private void HandleAboutCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleAboutCommand");
      try
      {
        // The form comes from the container and is released in the finally block, even if
        // ShowDialog throws.
        AboutForm form = m_kernel.Resolve<AboutForm>();
        try
        {
          form.Title = Properties.Resources.AboutVIRTUi;
          form.ApplicationName = Properties.Resources.VIRTUi;
          form.ApplicationVersion = Application.ProductVersion;
          form.SecondaryInfo = Properties.Resources.NTEPCCNumber;
          form.Logo = Properties.Resources.logo_48;
          form.ShowDialog(m_view);
          form.Refresh();
        }
        finally
        {
          m_kernel.ReleaseComponent(form);
        }
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleAboutCommand");
      }
    }

    private void HandleApplicationConfigurationCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleApplicationConfigurationCommand");
      try
      {
        ApplicationSettingsConfigurationForm form = m_kernel.Resolve<ApplicationSettingsConfigurationForm>();
        try
        {
          form.ShowDialog(m_view);
          form.Refresh();
        }
        finally
        {
          m_kernel.ReleaseComponent(form);
        }

        // Repaints the main view after the dialog closes, so settings changed in it can show.
        m_view.Refresh();
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleApplicationConfigurationCommand");
      }
    }

    private void HandleCommunicationsCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleCommunicationsCommand");
      try
      {
        CommunicationsSettings communicationsSettings = SettingsManager.CommunicationsSettings;
        using (CommunicationsSettingsForm communicationsSettingsForm = new CommunicationsSettingsForm(SettingsManager))
        {
          // The restart notice is attached to the shared settings object, not to the form, and
          // removed again once the dialog has closed, so each change shows it once.
          CommunicationsSettings.CommSettingsChangedEventHandler restartNotice = (s, args) =>
            {
              MessageBox.Show(m_view, Properties.Resources.YouMustRestartVIRTUiBeforeYourNewSettingWillTakeEffect);
            };
          communicationsSettings.CommSettingsChanged += restartNotice;

          if (communicationsSettingsForm.ShowDialog(m_view) == DialogResult.OK)
          {
            communicationsSettingsForm.Refresh();
          }

          m_view.Refresh();
          communicationsSettings.CommSettingsChanged -= restartNotice;
        }
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleCommunicationsCommand");
      }
    }

    private void HandleCopyCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleCopyCommand");
      try
      {
        // With no indicator, nothing is copied.
        if (Indicator == null) return;

        try
        {
          if (Indicator.CurrentScale != null)
          {
            WeightSnapshot snapshot = Indicator.CurrentScale.Snapshot;
            if (snapshot != null)
            {
              // Builds "weight units", e.g. DisplayWeight "12.5" and units "lb" give "12.5 lb".
              String weightToPrint = String.Format("{0} {1}", snapshot.DisplayWeight, snapshot.PrintableUnitsString);
              // If the display text starts with a letter rather than a number, nothing is placed
              // on the clipboard.
              if (char.IsLetter(weightToPrint[0]))
                return;
              // Passing true keeps the text on the clipboard after the application exits.
              Clipboard.SetDataObject(weightToPrint, true);
            }
          }
        }
        catch (System.Runtime.InteropServices.ExternalException ex)
        {
          m_logger.Error("", ex);
          MessageBox.Show(Properties.Resources.UnableToPlaceTheDataToTheClipboard);
        }
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleCopyCommand");
      }
    }

    private void HandleDisplayConfigurationCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleDisplayConfigurationCommand");
      try
      {
        // Unlike the kernel-resolved dialogs, this form is built directly around SettingsManager
        // and disposed by the using block.
        using (DisplaySettingsForm displaySettingsForm = new DisplaySettingsForm(SettingsManager))
        {
          displaySettingsForm.ShowDialog(m_view);
          displaySettingsForm.Refresh();
        }

        m_view.Refresh();
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleDisplayConfigurationCommand");
      }
    }

    private void HandleExitCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleExitCommand");
      try
      {
        m_view.Close();
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleExitCommand");
      }
    }

    private void HandleHelpContentsCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleHelpContentsCommand");
      try
      {
        // The help file path comes from Help.HelpFilePath, and the viewer opens at its table of
        // contents.
        System.Windows.Forms.Help.ShowHelp(m_view, Help.HelpFilePath(), HelpNavigator.TableOfContents);
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleHelpContentsCommand");
      }
    }

    private void HandleLoginCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleLoginCommand");
      try
      {
        ISecurityManager securityManager = m_kernel.Resolve<ISecurityManager>();
        securityManager.PerformLogon(m_view);

        // The status icon follows the actual logon result, so a failed or cancelled logon clears
        // the image.
        if (securityManager.IsLoggedIn)
          m_view.logonStatus.Image = Properties.Resources.loggedInImage;
        else
          m_view.logonStatus.Image = null;
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleLoginCommand");
      }
    }

    private void HandleResetCommunicationsCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleResetCommunicationsCommand");
      try
      {
        // Resolves the indicator from the kernel and asks it to reset communications, independent
        // of the Indicator property checked by the copy command.
        m_kernel.Resolve<IIndicator>().ResetCommunications();
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleResetCommunicationsCommand");
      }
    }

    private void HandleSmallViewCommand(object sender, CommandExecuteEventArgs e)
    {
    }

    private void HandleUserManagerCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleUserManagerCommand");
      try
      {
        ISecurityManager securityManager = m_kernel.Resolve<ISecurityManager>();
        // Only users in the Administrator role get the dialog. Others see nothing happen, matching
        // UpdateUserManagerCommand, which disables the menu item for them.
        if (securityManager.CurrentPrincipal.IsInRole(VirtuiRoles.Roles.Administrator.ToString()))
        {
          using (GenericXMLUserManagerForm userManagerForm = new GenericXMLUserManagerForm(securityManager.UserFileURL, new VirtuiRoles()))
          {
            // Registers the dialog with the shared FormPosManager before it is shown.
            EVTADOR.Windows.Forms.FormPosManager.GetInstance().RegisterForm(userManagerForm);
            // The user manager's request to set role permissions opens the permissions manager on
            // top of it. That dialog repeats the Administrator check.
            userManagerForm.SetRolePermissions += (s, args) =>
              {
                ShowPermissionsManager();
              };
            userManagerForm.ShowDialog(m_view);
          }
        }
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleUserManagerCommand");
      }
    }

    private void HandleVirtuiConfigurationCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleVirtuiConfigurationCommand");
      try
      {
        // Minimizes the main window before starting the separate configuration program, but only
        // when the form allows minimizing.
        if (m_view.MinimizeBox)
          m_view.WindowState = FormWindowState.Minimized;

        LaunchVirtuiConfiguration();
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleVirtuiConfigurationCommand");
      }
    }

    private void InitializeCommandManagement()
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering InitializeCommandManagement");
      try
      {
        // A new CommandManager replaces any earlier one, so this is expected to run once per view.
        m_commandManager = new CommandManager();

        // Each Command pairs a name with an execute handler and an optional update handler. Null
        // means the command's enable state is not recomputed here. The string names are the keys
        // used below to attach menu items, so they must match exactly.
        m_commandManager.Commands.Add(new Command("Login", HandleLoginCommand, null));
        m_commandManager.Commands.Add(new Command("Logout", HandleLogoffCommand, null));
        m_commandManager.Commands.Add(new Command("Exit", HandleExitCommand, null));
        m_commandManager.Commands.Add(new Command("UserManager", HandleUserManagerCommand, UpdateUserManagerCommand));

        // Attaching a menu item as a command instance makes clicking it run the command's handler.
        m_commandManager.Commands["Login"].CommandInstances.Add(new object[] { m_view.loginToolStripMenuItem });
        m_commandManager.Commands["Logout"].CommandInstances.Add(new object[] { m_view.logoffToolStripMenuItem });
        m_commandManager.Commands["UserManager"].CommandInstances.Add(new object[] { m_view.userManagerToolStripMenuItem });
        m_commandManager.Commands["Exit"].CommandInstances.Add(new object[] { m_view.exitToolStripMenuItem });

        m_commandManager.Commands.Add(new Command("Copy", HandleCopyCommand, null));
        m_commandManager.Commands["Copy"].CommandInstances.Add(new object[] { m_view.copyToolStripMenuItem });

        m_commandManager.Commands.Add(new Command("SmallView", HandleSmallViewCommand, null));
        m_commandManager.Commands["SmallView"].CommandInstances.Add(new object[] { m_view.smallViewToolStripMenuItem });

        m_commandManager.Commands.Add(new Command("ApplicationConfiguration", HandleApplicationConfigurationCommand, UpdateApplicationConfigurationCommand));
        m_commandManager.Commands.Add(new Command("Communications", HandleCommunicationsCommand, UpdateCommunicationsCommand));
        m_commandManager.Commands.Add(new Command("DisplayConfiguration", HandleDisplayConfigurationCommand, UpdateDisplayConfigurationCommand));
        m_commandManager.Commands.Add(new Command("VirtuiConfiguration", HandleVirtuiConfigurationCommand, null));

        m_commandManager.Commands["ApplicationConfiguration"].CommandInstances.Add(new object[] { m_view.applicationConfigurationToolStripMenuItem });
        m_commandManager.Commands["Communications"].CommandInstances.Add(new object[] { m_view.communicationsToolStripMenuItem });
        m_commandManager.Commands["DisplayConfiguration"].CommandInstances.Add(new object[] { m_view.displayConfigurationToolStripMenuItem });
        m_commandManager.Commands["VirtuiConfiguration"].CommandInstances.Add(new object[] { m_view.virtuiConfigurationToolStripMenuItem });

        m_commandManager.Commands.Add(new Command("About", HandleAboutCommand, null));
        m_commandManager.Commands.Add(new Command("Contents", HandleHelpContentsCommand, null));
        m_commandManager.Commands.Add(new Command("ResetCommunications", HandleResetCommunicationsCommand, null));

        m_commandManager.Commands["About"].CommandInstances.Add(new object[] { m_view.aboutToolStripMenuItem });
        m_commandManager.Commands["Contents"].CommandInstances.Add(new object[] { m_view.contentsToolStripMenuItem });
        m_commandManager.Commands["ResetCommunications"].CommandInstances.Add(new object[] { m_view.resetCommunicationsToolStripMenuItem });
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting InitializeCommandManagement");
      }
    }

    private void LaunchVirtuiConfiguration()
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering LaunchVirtuiConfiguration");
      try
      {
        // The current principal is serialized with BinaryFormatter into an encrypting wrapper
        // around an in-memory stream. The encrypted bytes are then Base64-encoded so they can be
        // passed as a single command-line argument.
        IPrincipal principal = m_kernel.Resolve<ISecurityManager>().CurrentPrincipal;
        String encodedString;
        using (MemoryStream msp = new MemoryStream())
        {
          using (var cs = new Cryptography("CONFIGURATION_LAUNCH_KEY_PLACEHOLDER").WrapStreamForEncryption(msp))
          {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(cs, principal);
          }
          encodedString = Convert.ToBase64String(msp.ToArray());
        }
        // Starts virtuiconfiguration.exe from this application's startup folder with the encoded
        // principal as its argument. The call returns without waiting for that process.
        Process.Start(Path.Combine(Application.StartupPath, "virtuiconfiguration.exe"), encodedString);
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting LaunchVirtuiConfiguration");
      }
    }

    private void m_view_KeyUp(object sender, KeyEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering m_view_KeyUp");
      try
      {
        // F5 to F9 map to the base class's zero, gross/net, tare, units and print actions and are
        // marked handled. Any other key is left unhandled so normal processing continues.
        switch (e.KeyCode)
        {
          case Keys.F5:
            HandleZero();
            e.Handled = true;
            break;
          case Keys.F6:
            HandleGrossNet();
            e.Handled = true;
            break;
          case Keys.F7:
            HandleTare();
            e.Handled = true;
            break;
          case Keys.F8:
            HandleUnits();
            e.Handled = true;
            break;
          case Keys.F9:
            HandlePrint();
            e.Handled = true;
            break;
          default:
            e.Handled = false;
            break;
        }
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting m_view_KeyUp");
      }
    }

    private void ShowPermissionsManager()
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering ShowPermissionsManager");
      try
      {
        ISecurityManager securityManager = m_kernel.Resolve<ISecurityManager>();
        if (securityManager.CurrentPrincipal.IsInRole(VirtuiRoles.Roles.Administrator.ToString()))
        {
          // Resolved from the container and released in finally, even if ShowDialog throws.
          IPermissionsManagerForm permissionsManagerForm = m_kernel.Resolve<IPermissionsManagerForm>();
          try
          {
            permissionsManagerForm.ShowDialog(m_view);
          }
          finally
          {
            m_kernel.ReleaseComponent(permissionsManagerForm);
          }
        }
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ShowPermissionsManager");
      }
    }

    private void UpdateApplicationConfigurationCommand(object sender, CommandUpdateEventArgs e)
    {
      // Recomputed on each command update, so the item enables or disables as soon as the
      // logged-on user changes. The security manager is resolved again on every call.
      e.Command.Enabled = m_kernel.Resolve<ISecurityManager>().IsResourceAllowed(APP_CONFIGURATION_RESOURCE_ID);
    }

    private void UpdateCommunicationsCommand(object sender, CommandUpdateEventArgs e)
    {
      e.Command.Enabled = m_kernel.Resolve<ISecurityManager>().IsResourceAllowed(SERVER_COMMUNICATIONS_RESOURCE_ID);
    }

    private void UpdateDisplayConfigurationCommand(object sender, CommandUpdateEventArgs e)
    {
      e.Command.Enabled = m_kernel.Resolve<ISecurityManager>().IsResourceAllowed(SCALE_CONFIGURATION_RESOURCE_ID);
    }

    private void UpdateUserManagerCommand(object sender, CommandUpdateEventArgs e)
    {
      // Enabled only for the Administrator role, the same check HandleUserManagerCommand makes
      // before opening its dialog.
      e.Command.Enabled = m_kernel.Resolve<ISecurityManager>().CurrentPrincipal.IsInRole(VirtuiRoles.Roles.Administrator.ToString());
    }

    public void HandleLogoffCommand(object sender, CommandExecuteEventArgs e)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering HandleLogoffCommand");
      try
      {
        ISecurityManager securityManager = m_kernel.Resolve<ISecurityManager>();
        securityManager.PerformLogoff();

        // The status icon is set from IsLoggedIn after PerformLogoff, so if the logoff leaves a
        // user logged in, the logged-in image stays.
        if (securityManager.IsLoggedIn)
          m_view.logonStatus.Image = Properties.Resources.loggedInImage;
        else
          m_view.logonStatus.Image = null;
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting HandleLogoffCommand");
      }
    }
  }

  /// <summary>
  /// Supplies the MVC framework with a controller and its models, all resolved from the Castle
  /// kernel passed to the constructor.
  /// </summary>
  public class NormalIndicatorControllerFactory : ControllerFactory
  {
    private static readonly ILog m_logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    readonly Castle.MicroKernel.IKernel m_kernel;

    public NormalIndicatorControllerFactory(Castle.MicroKernel.IKernel kernel)
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering NormalIndicatorControllerFactory");
      try
      {
        m_kernel = kernel;
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting NormalIndicatorControllerFactory");
      }
    }

    protected override EVTADOR.Windows.Forms.MVC.Controller GetController()
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering GetController");
      try
      {
        // The kernel builds the controller, supplying its kernel and application-settings
        // dependencies.
        return m_kernel.Resolve<NormalIndicatorController>();
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting GetController");
      }
    }

    protected override object[] GetModels()
    {
      if (m_logger.IsInfoEnabled) m_logger.Info("Entering GetModels");
      try
      {
        // Models are returned in a fixed order, indicator first and settings manager second.
        return new object[] { m_kernel.Resolve<IIndicator>(), m_kernel.Resolve<EVTADOR.VIRTUi.Settings.ISettingsManager>() };
      }
      finally
      {
        if (m_logger.IsInfoEnabled) m_logger.Info("Exiting GetModels");
      }
    }
  }
}
