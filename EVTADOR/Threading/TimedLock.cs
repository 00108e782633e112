using System;
using System.Threading;

namespace EVTADOR.Threading
{
	/// <summary>
	/// A monitor lock that gives up after a timeout instead of waiting for ever; Dispose releases it.
	/// </summary>
	public sealed class TimedLock : IDisposable
	{
		private const int TIMEOUT = 10000;

		private readonly object m_target;

		private TimedLock(object target)
		{
			m_target = target;
		}

		/// <summary>
		/// Enters the monitor of <paramref name="o"/>; throws TimeoutException after 10 seconds.
		/// </summary>
		public static TimedLock Lock(object o)
		{
			return Lock(o, TIMEOUT);
		}

		internal static TimedLock Lock(object o, int timeout)
		{
			if (!Monitor.TryEnter(o, timeout))
				throw new TimeoutException("Timeout waiting for lock");

			return new TimedLock(o);
		}

		/// <summary>
		/// Exits the monitor.
		/// </summary>
		public void Dispose()
		{
			Monitor.Exit(m_target);
		}
	}
}
