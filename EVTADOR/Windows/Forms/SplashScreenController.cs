using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// Shows a splash form while the application starts, without blocking it, and closes it after a
	/// given time.
	/// </summary>
	public static class SplashScreenController
	{
		private static readonly object m_lock = new object();
		private static SplashForm m_form;

		/// <summary>
		/// Shows the splash on the calling (UI) thread and returns at once; a timer of that thread
		/// closes it after the seconds, as soon as the thread handles its messages again.
		/// </summary>
		public static void Show(SplashForm form, int seconds)
		{
			Timer timer = new Timer();
			timer.Interval = seconds * 1000;
			timer.Tick += (sender, e) =>
			{
				timer.Dispose();
				lock (m_lock)
				{
					m_form = null;
				}

				// Disposed, not closed: Mono ignores Close on a form while a modal dialog is open.
				form.Dispose();
			};

			lock (m_lock)
			{
				m_form = form;
			}

			form.Show();
			form.Refresh();
			timer.Start();
		}

		/// <summary>
		/// Sets the status line of the splash, if one is showing; callable from any thread.
		/// </summary>
		public static void SetStatusMessage(string message)
		{
			lock (m_lock)
			{
				if (m_form == null)
					return;

				SplashForm form = m_form;
				if (form.InvokeRequired)
				{
					form.BeginInvoke((MethodInvoker)(() => form.Status = message));
				}
				else
				{
					// start-up work holds the UI thread, so the new status is painted at once
					form.Status = message;
					form.Update();
				}
			}
		}
	}
}
