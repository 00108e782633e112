using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EVTADOR.Windows.Forms
{
	/// <summary>
	/// Remembers where registered forms were closed, by form type, and opens them there again.
	/// </summary>
	public class FormPosManager
	{
		private static readonly FormPosManager m_instance = new FormPosManager();
		private readonly Dictionary<string, Point> m_positions = new Dictionary<string, Point>();

		private FormPosManager()
		{
		}

		public static FormPosManager GetInstance()
		{
			return m_instance;
		}

		/// <summary>
		/// Places the form where the last form of its type was closed and tracks where it closes.
		/// </summary>
		public void RegisterForm(Form form)
		{
			string key = form.GetType().FullName;
			lock (m_positions)
			{
				if (m_positions.TryGetValue(key, out Point location))
				{
					form.StartPosition = FormStartPosition.Manual;
					form.Location = location;
				}
			}

			form.FormClosed += (sender, e) =>
			{
				lock (m_positions)
				{
					m_positions[key] = form.WindowState == FormWindowState.Normal ? form.Location : form.RestoreBounds.Location;
				}

				// A dialog shown again keeps its place instead of being centred again.
				form.StartPosition = FormStartPosition.Manual;
			};
		}
	}
}
