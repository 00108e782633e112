// Stand-in for the Infragistics desktop alert (Infragistics.Win.Misc), showing a small WinForms alert window.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Infragistics.Win
{
    /// <summary>What one alert window shows: caption, text (simple &lt;p&gt; markup), image and an optional sound file.</summary>
    public class UltraDesktopAlertShowWindowInfo
    {
        public UltraDesktopAlertShowWindowInfo(string caption, string text, Image image)
        {
            Caption = caption;
            Text = text;
            Image = image;
        }

        public string Caption { get; set; }

        public Image Image { get; set; }

        /// <summary>Path of a .wav file played when the window opens; null for none.</summary>
        public string Sound { get; set; }

        public string Text { get; set; }
    }
}

namespace Infragistics.Win.Misc
{
    /// <summary>How several open alert windows are placed.</summary>
    public enum MultipleWindowDisplayStyle
    {
        /// <summary>Each window opens in the same corner, over the others.</summary>
        Default,
        /// <summary>Each window opens above the ones already open.</summary>
        Vertical
    }

    public enum DesktopAlertStyle
    {
        Default,
        Office2007
    }

    /// <summary>
    /// Shows small alert windows at the bottom right of the screen; each closes on a click or after
    /// <see cref="AutoCloseDelay"/> ms.
    /// </summary>
    public class UltraDesktopAlert : Component, ISupportInitialize
    {
        private const int AutoCloseDelay = 7000;
        private readonly List<Form> m_windows = new List<Form>();

        public UltraDesktopAlert(IContainer container)
        {
            container.Add(this);
        }

        public Appearance CaptionAreaAppearance { get; set; }

        public MultipleWindowDisplayStyle MultipleWindowDisplayStyle { get; set; }

        public DesktopAlertStyle Style { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Show(UltraDesktopAlertShowWindowInfo info)
        {
            var window = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                ShowInTaskbar = false,
                TopMost = true,
                StartPosition = FormStartPosition.Manual,
                Text = info.Caption,
                ClientSize = new Size(300, 110),
                BackColor = Style == DesktopAlertStyle.Office2007 ? Color.AliceBlue : SystemColors.Info
            };
            if (CaptionAreaAppearance != null && CaptionAreaAppearance.Image is Bitmap icon)
                window.Icon = Icon.FromHandle(icon.GetHicon());
            var picture = new PictureBox { Image = info.Image, Location = new Point(8, 8), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom };
            // The text's <p>..</p> paragraphs become lines; any other tag is dropped.
            var text = Regex.Replace(Regex.Replace(info.Text ?? "", "</p>", "\n"), "<[^>]*>", "").Trim();
            var label = new Label { Text = text, Location = new Point(64, 8), Size = new Size(228, 94) };
            window.Controls.Add(picture);
            window.Controls.Add(label);

            var area = Screen.PrimaryScreen.WorkingArea;
            var bottom = area.Bottom;
            if (MultipleWindowDisplayStyle == MultipleWindowDisplayStyle.Vertical)
            {
                foreach (var open in m_windows)
                    bottom = System.Math.Min(bottom, open.Top);
            }
            window.Location = new Point(area.Right - window.Width, bottom - window.Height);

            var timer = new Timer { Interval = AutoCloseDelay };
            timer.Tick += delegate { window.Close(); };
            window.FormClosed += delegate
            {
                timer.Dispose();
                m_windows.Remove(window);
            };
            picture.Click += delegate { window.Close(); };
            label.Click += delegate { window.Close(); };
            m_windows.Add(window);
            window.Show();
            timer.Start();

            if (info.Sound != null)
                new SoundPlayer(info.Sound).Play();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var window in m_windows.ToArray())
                    window.Close();
            }
            base.Dispose(disposing);
        }
    }
}
