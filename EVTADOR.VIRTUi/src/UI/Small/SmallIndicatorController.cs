/*
 * Drives a compact indicator window. It attaches handlers for the view's close, switch-view and
 * minimize buttons and for title-bar dragging. It routes F5 to F9 to the base controller's
 * indicator actions. SetViewEventsReference dereferences m_view, so SetTypedViewReference must
 * have run first to cache the view as SmallIndicatorView. Minimize behaviour is read from
 * ApplicationSettings once, at construction. The factory resolves this controller and its two
 * models, Indicator and SettingsManager, from the Castle kernel.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Castle.MicroKernel;
using log4net;
using EVTADOR.VIRTUi.Settings;
using EVTADOR.Windows.Forms.MVC;

namespace EVTADOR.VIRTUi.UI.Small;

public class SmallIndicatorController : IndicatorControllerBase
{
    private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);
    /// <summary>
    /// Read once in the constructor, so settings changed later are not seen by this controller.
    /// </summary>
    private readonly bool m_allowMinimize;
    private readonly IKernel m_kernel;

    private readonly bool m_minimizeToTray;

    /// <summary>
    /// Point.Empty, the point (0,0), marks "not dragging". A press at exactly (0,0) on the title
    /// bar therefore leaves no drag in progress.
    /// </summary>
    private Point m_downPoint = Point.Empty;
    private SmallIndicatorView m_view;

    public SmallIndicatorController(IKernel kernel, ApplicationSettings appSettings)
    {
        m_kernel = kernel;
        m_allowMinimize = appSettings.AllowMinimize;
        m_minimizeToTray = appSettings.MinimizeToTray;
    }

    protected override void SetFrontPanelButtonMouseLeaveCursor()
    {
        // Called from another thread, the method posts itself to the view's thread with
        // BeginInvoke and returns without waiting.
        if (!m_view.InvokeRequired)
        {
            m_view.Cursor = Cursors.Default;
            return;
        }

        MethodInvoker invoker = SetFrontPanelButtonMouseLeaveCursor;
        m_view.BeginInvoke(invoker, null);
    }

    protected override void SetFrontPanelButtonMouseOverCursor()
    {
        if (!m_view.InvokeRequired)
        {
            m_view.Cursor = Cursors.Hand;
            return;
        }

        MethodInvoker invoker = SetFrontPanelButtonMouseOverCursor;
        m_view.BeginInvoke(invoker, null);
    }

    protected override void SetTypedViewReference()
    {
        // Throws InvalidCastException if ViewWin is not a SmallIndicatorView.
        m_view = (SmallIndicatorView)ViewWin;
        base.SetTypedViewReference();
    }

    protected override void SetViewEventsReference()
    {
        m_view.CloseButton.Click += (sender, e) => { m_view.Close(); };
        m_view.CloseButton.MouseOver += (sender, e) => { SetFrontPanelButtonMouseOverCursor(); };
        m_view.CloseButton.MouseLeave += (sender, e) => { SetFrontPanelButtonMouseLeaveCursor(); };

        m_view.SwitchViewButton.Click += (sender, e) =>
        {
            // Resolves the other view by component name, initializes it and makes it the current
            // view through App.MainFormManager.
            var view = m_kernel.Resolve("NormalIndicatorView", typeof(IIndicatorView)) as IIndicatorView;
            view.InitializeView();
            App.MainFormManager.CurrentView = view;
        };
        m_view.SwitchViewButton.MouseOver += (sender, e) => { SetFrontPanelButtonMouseOverCursor(); };
        m_view.SwitchViewButton.MouseLeave += (sender, e) => { SetFrontPanelButtonMouseLeaveCursor(); };

        m_view.MinimizeButton.Click += (sender, e) =>
        {
            // With AllowMinimize off the click does nothing. With MinimizeToTray on, the window is
            // hidden and removed from the taskbar until the notify icon is double-clicked.
            if (m_allowMinimize)
            {
                if (m_minimizeToTray)
                {
                    m_view.ShowInTaskbar = false;
                    m_view.Hide();
                }
                else
                {
                    m_view.WindowState = FormWindowState.Minimized;
                }
            }
        };
        m_view.MinimizeButton.MouseOver += (sender, e) => { SetFrontPanelButtonMouseOverCursor(); };
        m_view.MinimizeButton.MouseLeave += (sender, e) => { SetFrontPanelButtonMouseLeaveCursor(); };

        m_view.titleBar.MouseDown += (sender, e) =>
        {
            if (e.Button != MouseButtons.Left) return;
            m_downPoint = new Point(e.X, e.Y);
        };
        m_view.titleBar.MouseMove += (sender, e) =>
        {
            if (m_downPoint == Point.Empty) return;
            // Mouse coordinates are relative to the title bar, which moves with the window, so the
            // grab point stays under the cursor. For example, with a press at (10,5), a move to
            // (14,8) and the window at (100,200), the window moves to (104,203).
            m_view.Location = new Point(m_view.Left + e.X - m_downPoint.X, m_view.Top + e.Y - m_downPoint.Y);
        };
        m_view.titleBar.MouseUp += (sender, e) =>
        {
            if (e.Button != MouseButtons.Left) return;
            m_downPoint = Point.Empty;
        };

        m_view.KeyUp += m_view_KeyUp;

        m_view.notifyIcon.DoubleClick += (sender, e) =>
        {
            m_view.Show();
            m_view.ShowInTaskbar = true;
        };
        base.SetViewEventsReference();
    }

    private void m_view_KeyUp(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.F5:
                // F5 to F9 each call one base-class action and mark the key handled; any other key
                // is left unhandled.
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
}

public class SmallIndicatorControllerFactory : ControllerFactory
{
    private readonly IKernel m_kernel;

    public SmallIndicatorControllerFactory(IKernel kernel)
    {
        m_kernel = kernel;
    }

    protected override Controller GetController()
    {
        return m_kernel.Resolve<SmallIndicatorController>();
    }

    protected override object[] GetModels()
    {
        // The models are returned in this order: Indicator first, SettingsManager second.
        return new object[]
        {
            m_kernel.Resolve<Indicator>(), m_kernel.Resolve<SettingsManager>()
        };
    }
}
