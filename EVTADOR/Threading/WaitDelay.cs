using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace EVTADOR.Threading
{
	/// <summary>
	/// Waits for a while, either blocking the thread or pumping window messages.
	/// </summary>
	public class WaitDelay
	{
		private static readonly WaitDelay m_instance = new WaitDelay();

		private WaitDelay()
		{
		}

		/// <summary>
		/// Gets the shared instance.
		/// </summary>
		public static WaitDelay GetInstance()
		{
			return m_instance;
		}

		/// <summary>
		/// Blocks the calling thread for <paramref name="ms"/> milliseconds.
		/// </summary>
		public void Wait(int ms)
		{
			Thread.Sleep(ms);
		}

		/// <summary>
		/// Calls Application.DoEvents until <paramref name="ms"/> milliseconds have passed.
		/// </summary>
		public static void WaitViaDoEvents(int ms)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}
	}
}
