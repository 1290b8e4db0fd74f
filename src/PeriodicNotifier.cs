/*
 * Runs a System.Threading.Timer at a fixed interval and, on each tick, calls each registered
 * ValueCallback with this notifier on a thread-pool thread. AddListener and RemoveListener edit
 * the subscriber list under mSyncTickObj. The tick handler copies that list under the same lock
 * and then calls the copies outside it, so callbacks can add or remove listeners, and such changes
 * take effect from the next tick. A tick that arrives while a previous one is still publishing is
 * skipped. After Dispose, ticks return at once.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Периодический таймер с возможностью подписки. 
/// (обработчики событий вызываются в пуле потоков вместе с событиями, отмена подписки в обработчике самого себя сработает в следующем тике).
/// </summary>
sealed internal class PeriodicNotifier : IDisposable
{
	#region Fields ---------------------------------------------------------------------------------

	[DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private System.Threading.Timer mInnerTimer = null;

	[DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly int mTimerInterval = 0;

	/// <summary>
	/// Counts completed publish rounds. Ticks skipped because nobody listens, a publish is running
	/// or the timer is released are not counted.
	/// </summary>
	[DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int mTickCount = 0;

	// Список подписчиков таймера
	[DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private IList<ValueCallback> mTickSubscribers = null;

	// Список подписчиков на момент их вызова
	[DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private IList<ValueCallback> mCurrentTickSubscribers = null;

	// Признак того, что выполняется оповещения подписчиков. 
	[DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private volatile bool mIsTickPublishing = false;

	/// <summary>
	/// Guards the subscriber list, the snapshot copy and the timer reference.
	/// </summary>
	[DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly object mSyncTickObj = new object();

	#endregion


	#region Constructor -----------------------------------------------------------------------------

	public PeriodicNotifier(int timerInterval)
	{
		mTimerInterval = timerInterval;
		// Due time and period are both the interval in milliseconds, so the first tick comes one
		// interval after construction.
		mInnerTimer = new Timer(OnTimerTick, null, timerInterval, timerInterval);
	}

	#endregion


	#region Public Members --------------------------------------------------------------------------

	public int GetInterval()
	{
		return mTimerInterval;
	}


	public int GetCount()
	{
		return mTickCount;
	}


	private void SetCount(int ticks)
	{
		mTickCount = ticks;
	}


	public bool HasListeners()
	{
		lock (mSyncTickObj)
		{
			return (mTickSubscribers != null) && (mTickSubscribers.Count > 0);
		}
	}


	public void Dispose()
	{
		ReleaseTimer(true);
		GC.SuppressFinalize(this);
	}


	protected void ReleaseTimer(bool disposing)
	{
		if (disposing)
		{
			// The lock makes disposal wait for a tick that is copying subscribers. Clearing
			// mInnerTimer before disposing it makes later ticks return early. A tick already
			// calling listeners outside the lock still runs to the end.
			lock (mSyncTickObj)
			{
				if (mInnerTimer != null)
				{
					var tmpTimer = mInnerTimer;
					mInnerTimer = null;
					tmpTimer.Dispose();
				}
			}
		}
	}
	#endregion


	#region Private Members -------------------------------------------------------------------------

	void OnTimerTick(object state)
	{
		lock (mSyncTickObj)
		{
			// Timer callbacks can overlap on the thread pool, so a tick that finds an earlier one
			// still publishing gives up instead of running listeners twice at once.
			if ((mInnerTimer == null) || mIsTickPublishing || (mTickSubscribers == null) || (mTickSubscribers.Count == 0))
			{
				return;
			}

			mIsTickPublishing = true;

			if (mCurrentTickSubscribers == null)
			{
				mCurrentTickSubscribers = new List<ValueCallback>();
			}
			else
			{
				mCurrentTickSubscribers.Clear();
			}
			foreach (var subscriber in mTickSubscribers)
			{
				mCurrentTickSubscribers.Add(subscriber);
			}
		}

		// Listeners run outside the lock, so they may call AddListener or RemoveListener. An
		// exception from one listener is swallowed so the others still run.
		for (int i = 0; i < mCurrentTickSubscribers.Count; i++)
		{
			try
			{
				mCurrentTickSubscribers[i](this);
			}
			catch
			{
			}
		}

		// The count and flag are updated outside the lock; the flag is volatile so the next tick
		// sees that publishing has ended.
		int newCount = this.GetCount() + 1;
		SetCount(newCount);
		mIsTickPublishing = false;
	}


	/// <summary>
	/// Подписка на периодический таймер tick
	/// </summary>
	/// <param name="eventToSubscribe"></param>
	public void AddListener(ValueCallback eventToSubscribe)
	{
		lock (mSyncTickObj)
		{
			if (mTickSubscribers == null)
			{
				mTickSubscribers = new List<ValueCallback>();
			}

			// Duplicate delegates are ignored, so a callback runs once per tick however often it
			// is added.
			if (!mTickSubscribers.Contains(eventToSubscribe))
			{
				mTickSubscribers.Add(eventToSubscribe);
			}
		}
	}


	/// <summary>
	/// Отмена подписки на периодический таймер tick
	/// </summary>
	/// <param name="eventToUnsubscribe"></param>
	public void RemoveListener(ValueCallback eventToUnsubscribe)
	{
		lock (mSyncTickObj)
		{
			if (mTickSubscribers != null)
			{
				if (mTickSubscribers.Contains(eventToUnsubscribe))
				{
					mTickSubscribers.Remove(eventToUnsubscribe);
				}
			}
		}
	}

	#endregion
}
