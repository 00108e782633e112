using System;

namespace EVTADOR.Win32
{
	/// <summary>
	/// The multimedia timer call of winmm.dll.
	/// </summary>
	public static class Winmm
	{
		/// <summary>
		/// Milliseconds since the system started (wraps around after about 24.9 days).
		/// </summary>
		public static int TimeGetTime()
		{
			return Environment.TickCount;
		}
	}
}
