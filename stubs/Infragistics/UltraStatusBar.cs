// Stand-in for the Infragistics status bar (Infragistics.Win.UltraWinStatusBar), built on a plain WinForms Control.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
    /// <summary>How a panel's width is found.</summary>
    public enum PanelSizingMode
    {
        Fixed,
        /// <summary>The panel takes the width the fixed panels leave over (shared among spring panels).</summary>
        Spring
    }

    /// <summary>What a panel shows.</summary>
    public enum PanelStyle
    {
        Text,
        /// <summary>The panel hosts its <see cref="UltraStatusPanel.Control"/>.</summary>
        ControlContainer
    }

    /// <summary>
    /// A status bar docked at the bottom of its form, showing its panels from left to right.
    /// </summary>
    public class UltraStatusBar : Control
    {
        private readonly UltraStatusPanelsCollection m_panels;

        public UltraStatusBar()
        {
            m_panels = new UltraStatusPanelsCollection(this);
            Dock = DockStyle.Bottom;
            Height = 23;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        public UltraStatusPanelsCollection Panels
        {
            get { return m_panels; }
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            PerformLayout();
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            var fixedWidth = 0;
            var springs = 0;
            foreach (var panel in m_panels)
            {
                if (panel.SizingMode == PanelSizingMode.Spring)
                    springs++;
                else
                    fixedWidth += panel.Width;
            }
            var springWidth = springs == 0 ? 0 : System.Math.Max(0, ClientSize.Width - fixedWidth) / springs;
            var x = 0;
            foreach (var panel in m_panels)
            {
                var width = panel.SizingMode == PanelSizingMode.Spring ? System.Math.Max(panel.Width, springWidth) : panel.Width;
                panel.Bounds = new Rectangle(x, 0, width, ClientSize.Height);
                x += width;
                if (panel.Style == PanelStyle.ControlContainer && panel.Control != null)
                {
                    var inner = Rectangle.Inflate(panel.Bounds, -2, -2);
                    panel.Control.Bounds = inner;
                }
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var panel in m_panels)
            {
                ControlPaint.DrawBorder3D(e.Graphics, panel.Bounds, Border3DStyle.SunkenOuter);
                if (panel.Style == PanelStyle.Text && !string.IsNullOrEmpty(panel.Text))
                {
                    TextRenderer.DrawText(e.Graphics, panel.Text, Font, Rectangle.Inflate(panel.Bounds, -3, -1), ForeColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
                }
            }
        }
    }

    /// <summary>The panels of an <see cref="UltraStatusBar"/>, in display order.</summary>
    public class UltraStatusPanelsCollection : IEnumerable<UltraStatusPanel>
    {
        private readonly List<UltraStatusPanel> m_list = new List<UltraStatusPanel>();
        private readonly UltraStatusBar m_owner;

        internal UltraStatusPanelsCollection(UltraStatusBar owner)
        {
            m_owner = owner;
        }

        public UltraStatusPanel this[int index]
        {
            get { return m_list[index]; }
        }

        public void AddRange(UltraStatusPanel[] panels)
        {
            foreach (var panel in panels)
            {
                panel.Owner = m_owner;
                m_list.Add(panel);
            }
            m_owner.PerformLayout();
        }

        public IEnumerator<UltraStatusPanel> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }

    /// <summary>One panel of an <see cref="UltraStatusBar"/>.</summary>
    public class UltraStatusPanel
    {
        private Control m_control;
        private PanelSizingMode m_sizingMode;
        private PanelStyle m_style;
        private string m_text;
        private int m_width = 100;

        internal Rectangle Bounds { get; set; }

        internal UltraStatusBar Owner { get; set; }

        public Control Control
        {
            get { return m_control; }
            set { m_control = value; Relayout(); }
        }

        public PanelSizingMode SizingMode
        {
            get { return m_sizingMode; }
            set { m_sizingMode = value; Relayout(); }
        }

        public PanelStyle Style
        {
            get { return m_style; }
            set { m_style = value; Relayout(); }
        }

        public string Text
        {
            get { return m_text; }
            set
            {
                m_text = value;
                if (Owner != null)
                    Owner.Invalidate(Bounds);
            }
        }

        /// <summary>The width in pixels; for a spring panel the least width it gets.</summary>
        public int Width
        {
            get { return m_width; }
            set { m_width = value; Relayout(); }
        }

        private void Relayout()
        {
            if (Owner != null)
                Owner.PerformLayout();
        }
    }
}
