using System;

#if OBFUSCATOR_RUNTIME // the obfuscator's runtime: nothing of the control calls it (see README)
internal static class IteratorStates
{
	internal sealed class IntIteratorOne : ITypedEnumerable<int>, IUntypedEnumerable, ITypedEnumerator<int>, IDisposableLike, IUntypedEnumerator
	{
		private int state;

		private int value;

		private int initialThreadId;

		private int step;

		public int current;

		private int index;

		private ITypedEnumerator<int> source;

		[System.Diagnostics.DebuggerHidden]
		public IntIteratorOne(int state)
		{
			this.state = state;
			this.initialThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
		}
	}

	internal sealed class IntIteratorTwo : ITypedEnumerable<int>, IUntypedEnumerable, ITypedEnumerator<int>, IDisposableLike, IUntypedEnumerator
	{
		private int state;

		private int value;

		private int initialThreadId;

		private int step;

		public int current;

		private int index;

		private int count;

		private ITypedEnumerator<int> source;

		private int position;

		[System.Diagnostics.DebuggerHidden]
		public IntIteratorTwo(int state)
		{
			this.state = state;
			this.initialThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
		}
	}

	internal sealed class IntIteratorThree : ITypedEnumerable<int>, IUntypedEnumerable, ITypedEnumerator<int>, IDisposableLike, IUntypedEnumerator
	{
		private int state;

		private int value;

		private int initialThreadId;

		private int step;

		[System.Diagnostics.DebuggerHidden]
		public IntIteratorThree(int state)
		{
			this.state = state;
			this.initialThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
		}
	}
}
#endif

internal static class ArgumentChecks
{
	public static void RequireNotNull(object value, string paramName)
	{
		if (value == null)
		{
			throw new System.ArgumentNullException(paramName);
		}
	}

	public static void RequireNotNullOrEmpty(string value, string paramName)
	{
		if (string.IsNullOrEmpty(value))
		{
			throw new System.ArgumentNullException(paramName);
		}
	}
}
