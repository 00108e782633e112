using System.Threading;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// Shows a splash form on its own thread while the application starts, and closes it after a
	/// given time.
	/// </summary>
	public static class SplashScreenController
	{
		private static readonly object m_lock = new object();
		private static SplashForm m_form;

		/// <summary>
		/// Shows the splash and returns once it is on screen; it closes itself after the seconds.
		/// </summary>
		public static void Show(SplashForm form, int seconds)
		{
			using (ManualResetEvent shown = new ManualResetEvent(false))
			{
				Thread thread = new Thread(() =>
				{
					using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
					{
						timer.Interval = seconds * 1000;
						timer.Tick += (sender, e) =>
						{
							timer.Stop();
							form.Close();
						};
						form.Shown += (sender, e) =>
						{
							lock (m_lock)
							{
								m_form = form;
							}

							timer.Start();
							shown.Set();
						};
						form.FormClosed += (sender, e) =>
						{
							lock (m_lock)
							{
								m_form = null;
							}
						};
						Application.Run(form);
					}
				});
				thread.IsBackground = true;
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				shown.WaitOne();
			}
		}

		/// <summary>
		/// Sets the status line of the splash, if one is showing; callable from any thread.
		/// </summary>
		public static void SetStatusMessage(string message)
		{
			lock (m_lock)
			{
				if (m_form != null)
				{
					SplashForm form = m_form;
					form.BeginInvoke((MethodInvoker)(() => form.Status = message));
				}
			}
		}
	}
}
