/*
 * Shows each protected resource with its allowed roles, read from a user file through an
 * XMLLogonUserManager resolved from the Castle kernel, and lets the user edit one resource's roles
 * at a time. The constructor builds the controls, then stores the kernel and the security
 * manager's user file URL, then wires commands, then fills the list. LoadRoles needs the kernel
 * and URL, and the command wiring needs the menu and toolbar controls, so this order matters.
 * Double-click, the Edit menu item and the toolbar button all lead to EditRole. EditRole opens an
 * edit dialog, rewrites the row and saves the new roles through a newly resolved manager.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Castle.MicroKernel;
using log4net;
using EVTADOR.Security;
using EVTADOR.Windows.Forms;
using EVTADOR.Windows.Forms.CommandManagement;

namespace EVTADOR.VIRTUi.UI;

/// <summary>
/// Implements IDialog explicitly by forwarding each member to the matching Form member.
/// </summary>
public class PermissionsManagerForm : Form, IPermissionsManagerForm, IDialog
{
    private IContainer components;
    private CommandManager m_commandManager;
    private readonly IKernel m_kernel;
    /// <summary>
    /// Set once in the constructor and passed both to the edit dialog and to every manager resolved
    /// here.
    /// </summary>
    private string m_userFileURL;

    private static readonly ILog m_logger =
        LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);
    private ColumnHeader resourceColumn;
    private ColumnHeader rolesColumn;

    public PermissionsManagerForm(IKernel kernel, ISecurityManager securityManager)
    {
        if (m_logger.IsInfoEnabled) m_logger.Info("Entering PermissionsManagerForm");

        try
        {
            InitializeComponent();

            FormPosManager.GetInstance().RegisterForm(this);

            m_kernel = kernel;
            m_userFileURL = securityManager.UserFileURL;

            // Must follow InitializeComponent, because it attaches mnuExit, mnuAllowedRoles and
            // editAllowedRolesButton, which are null until the designer code creates them.
            InitializeCommandManager();
            LoadRoles();
        }
        finally
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Exiting PermissionsManagerForm");
        }
    }

    private ImageList imageList24;
    private ToolBar toolBar1;
    private MainMenu mainMenu;
    private MenuItem mnuExit;
    private ListView rolesList;
    private ImageList imageList16;
    private ToolBarButton editAllowedRolesButton;
    private MenuItem mnuFile;
    private MenuItem mnuEdit;
    private MenuItem mnuAllowedRoles;
    private void AllowedRolesHandler(object sender, CommandExecuteEventArgs e)
    {
        if (m_logger.IsInfoEnabled) m_logger.Info("Entering AllowedRolesHandler");

        try
        {
            EditRole();
        }
        finally
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Exiting AllowedRolesHandler");
        }
    }

    private void AllowedRolesUpdate(object sender, CommandUpdateEventArgs e)
    {
        if (m_logger.IsInfoEnabled) m_logger.Info("Entering AllowedRolesUpdate");

        try
        {
            // Keeps the menu item and toolbar button disabled until a row is selected; MultiSelect
            // is false, so the count is 0 or 1.
            e.Command.Enabled = rolesList.SelectedItems.Count > 0;
        }
        finally
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Exiting AllowedRolesUpdate");
        }
    }

    private void EditRole()
    {
        if (m_logger.IsInfoEnabled) m_logger.Info("Entering EditRole");

        try
        {
            // A double-click on empty list space reaches here with no selection, and the method
            // then does nothing.
            if (rolesList.SelectedItems.Count > 0)
            {
                var item = rolesList.SelectedItems[0];
                // The row text is the resource name, so the resource is identified by the ID
                // stored in Tag by LoadRoles.
                var resourceID = item.Tag.ToString();
                var param = new Hashtable();
                param.Add("resourceID", resourceID);
                param.Add("userFile", m_userFileURL);
                // The Hashtable entries are passed to the kernel as named arguments for resolving
                // the dialog.
                var dialog = m_kernel.Resolve<IEditPermissionForm>(param);
                try
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Rewrites the Allowed Roles column, e.g. roles "Admin" and "Operator"
                        // become "Admin,Operator", matching the format LoadRoles uses.
                        item.SubItems[1].Text = string.Join(",", dialog.AllowedRoles);
                        param = new Hashtable();
                        param.Add("userFileURL", m_userFileURL);
                        // Resolved without the cacheDocument argument that LoadRoles passes.
                        var manager = m_kernel.Resolve<XMLLogonUserManager>(param);
                        manager.UpdateRolesForResource(resourceID, dialog.AllowedRoles);
                    }
                }
                finally
                {
                    // Runs whether the dialog was accepted, cancelled or threw, so the kernel
                    // always gets the dialog back.
                    m_kernel.ReleaseComponent(dialog);
                }
            }
        }
        finally
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Exiting EditRole");
        }
    }

    private void ExitHandler(object sender, CommandExecuteEventArgs e)
    {
        if (m_logger.IsInfoEnabled) m_logger.Info("Entering ExitHandler");

        try
        {
            Close();
        }
        finally
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ExitHandler");
        }
    }

    private void InitializeCommandManager()
    {
        if (m_logger.IsInfoEnabled) m_logger.Info("Entering InitializeCommandManager");

        try
        {
            m_commandManager = new CommandManager();
            // Exit has no update handler, so nothing here changes its enabled state.
            m_commandManager.Commands.Add(new Command("Exit", ExitHandler, null));
            m_commandManager.Commands["Exit"].CommandInstances.Add(mnuExit);
            m_commandManager.Commands.Add(new Command("AllowedRoles", AllowedRolesHandler, AllowedRolesUpdate));
            // Both UI elements share one command, so they run the same handler and take the same
            // enabled state from AllowedRolesUpdate.
            m_commandManager.Commands["AllowedRoles"].CommandInstances.Add(new object[]
            {
                mnuAllowedRoles, editAllowedRolesButton
            });
        }
        finally
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Exiting InitializeCommandManager");
        }
    }

    private void LoadRoles()
    {
        if (m_logger.IsInfoEnabled) m_logger.Info("Entering LoadRoles");

        try
        {
            // Repainting is suspended while the rows are rebuilt, and the list is cleared first so
            // a reload does not duplicate rows.
            rolesList.BeginUpdate();
            rolesList.Items.Clear();

            var param = new Hashtable();
            param.Add("userFileURL", m_userFileURL);
            param.Add("cacheDocument", true);
            var manager = m_kernel.Resolve<XMLLogonUserManager>(param);
            var ids = manager.GetResourceIDList();
            foreach (string id in ids)
            {
                string resourceName;
                // Returns the role list and passes back the display name through the out
                // parameter; the ID is kept only in Tag.
                var roles = manager.GetRolesForResource(id, out resourceName);
                // Image index 1 refers to imageList16, which is the list's SmallImageList.
                var item = new ListViewItem(resourceName, 1);
                item.SubItems.Add(string.Join(",", roles));
                item.Tag = id;
                rolesList.Items.Add(item);
            }

            rolesList.EndUpdate();
        }
        finally
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Exiting LoadRoles");
        }
    }

    private void rolesList_DoubleClick(object sender, EventArgs e)
    {
        if (m_logger.IsInfoEnabled) m_logger.Info("Entering rolesList_DoubleClick");

        try
        {
            EditRole();
        }
        finally
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Exiting rolesList_DoubleClick");
        }
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        var resources = new ResourceManager(typeof(PermissionsManagerForm));
        this.imageList24 = new ImageList(this.components);
        rolesList = new ListView();
        resourceColumn = new ColumnHeader();
        rolesColumn = new ColumnHeader();
        imageList16 = new ImageList(components);
        mainMenu = new MainMenu();
        mnuFile = new MenuItem();
        mnuExit = new MenuItem();
        mnuEdit = new MenuItem();
        mnuAllowedRoles = new MenuItem();
        toolBar1 = new ToolBar();
        editAllowedRolesButton = new ToolBarButton();
        SuspendLayout();
        // 
        // imageList24
        // 
        imageList24.ColorDepth = ColorDepth.Depth24Bit;
        imageList24.ImageSize = new Size(24, 24);
        imageList24.ImageStream = (ImageListStreamer)resources.GetObject("imageList24.ImageStream");
        imageList24.TransparentColor = Color.Magenta;
        // 
        // rolesList
        // 
        rolesList.Columns.AddRange(new ColumnHeader[] {
        resourceColumn,
        rolesColumn});
        rolesList.Dock = DockStyle.Fill;
        rolesList.FullRowSelect = true;
        rolesList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        rolesList.Location = new Point(0, 36);
        rolesList.MultiSelect = false;
        rolesList.Name = "rolesList";
        rolesList.Size = new Size(496, 221);
        rolesList.SmallImageList = imageList16;
        rolesList.TabIndex = 1;
        rolesList.View = View.Details;
        rolesList.DoubleClick += new EventHandler(rolesList_DoubleClick);
        // 
        // resourceColumn
        // 
        resourceColumn.Text = "Resource";
        resourceColumn.Width = 250;
        // 
        // rolesColumn
        // 
        rolesColumn.Text = "Allowed Roles";
        rolesColumn.Width = 200;
        // 
        // imageList16
        // 
        imageList16.ColorDepth = ColorDepth.Depth32Bit;
        imageList16.ImageSize = new Size(16, 16);
        imageList16.ImageStream = (ImageListStreamer)resources.GetObject("imageList16.ImageStream");
        imageList16.TransparentColor = Color.Transparent;
        // 
        // mainMenu
        // 
        mainMenu.MenuItems.AddRange(new MenuItem[] {
        mnuFile,
        mnuEdit});
        // 
        // mnuFile
        // 
        mnuFile.Index = 0;
        mnuFile.MenuItems.AddRange(new MenuItem[] {
        mnuExit});
        mnuFile.Text = "&File";
        // 
        // mnuExit
        // 
        mnuExit.Index = 0;
        mnuExit.Text = "E&xit";
        // 
        // mnuEdit
        // 
        mnuEdit.Index = 1;
        mnuEdit.MenuItems.AddRange(new MenuItem[] {
        mnuAllowedRoles});
        mnuEdit.Text = "&Edit";
        // 
        // mnuAllowedRoles
        // 
        mnuAllowedRoles.Index = 0;
        mnuAllowedRoles.Text = "&Allowed Roles";
        // 
        // toolBar1
        // 
        toolBar1.Buttons.AddRange(new ToolBarButton[] {
        editAllowedRolesButton});
        toolBar1.DropDownArrows = true;
        toolBar1.ImageList = this.imageList24;
        toolBar1.Location = new Point(0, 0);
        toolBar1.Name = "toolBar1";
        toolBar1.ShowToolTips = true;
        toolBar1.Size = new Size(496, 36);
        toolBar1.TabIndex = 2;
        toolBar1.TextAlign = ToolBarTextAlign.Right;
        // 
        // editAllowedRolesButton
        // 
        editAllowedRolesButton.ImageIndex = 0;
        editAllowedRolesButton.Text = "Edit Allowed Roles";
        editAllowedRolesButton.ToolTipText = "Edit Allowed Roles";
        // 
        // PermissionsManagerForm
        // 
        AutoScaleBaseSize = new Size(5, 14);
        ClientSize = new Size(496, 257);
        Controls.Add(rolesList);
        Controls.Add(toolBar1);
        Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        Icon = (Icon)resources.GetObject("$this.Icon");
        Menu = mainMenu;
        Name = "PermissionsManagerForm";
        ShowInTaskbar = false;
        Text = "Permissions Manager";
        ResumeLayout(false);
    }


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // components owns both image lists, which were created with it in InitializeComponent.
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }


    DialogResult IDialog.ShowDialog(IWin32Window parent)
    {
        return ShowDialog(parent);
    }

    void IDialog.Close()
    {
        Close();
    }

    void IDialog.Hide()
    {
        Hide();
    }

    void IDialog.Show()
    {
        Show();
    }

    bool IDialog.Visible
    {
        get => Visible;
        set => Visible = value;
    }
}
