using System;
using System.Reflection;
using System.Threading;
using log4net;

namespace EVTADOR.Threading
{
	/// <summary>
	/// Raises events on the thread pool.
	/// </summary>
	public static class EventsHelper
	{
		private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Calls each subscriber of <paramref name="d"/> on the thread pool; an exception from a
		/// subscriber is logged, not thrown.
		/// </summary>
		public static void FireAsync(Delegate d, params object[] args)
		{
			if (d == null)
				return;

			foreach (Delegate subscriber in d.GetInvocationList())
			{
				Delegate target = subscriber;
				ThreadPool.QueueUserWorkItem(state =>
				{
					try
					{
						target.DynamicInvoke(args);
					}
					catch (Exception ex)
					{
						m_logger.Error("Event subscriber " + target.Method.Name + " failed", ex.InnerException ?? ex);
					}
				});
			}
		}
	}
}
