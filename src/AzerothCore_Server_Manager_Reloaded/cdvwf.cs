/*
 * Hands out one ResourceCache per RenderOptions key: the first request creates it, and later
 * requests with an equal key get that same instance. Creating the dictionary, looking up the key
 * and inserting a new entry all happen under one lock object, so concurrent callers cannot build
 * two caches for one key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Threading;

internal sealed class ThreadSafeCache
{
	private System.Collections.Generic.Dictionary<RenderOptions, ResourceCache> cache;

	private object syncRoot = new object();

	public ThreadSafeCache()
	{
	}

	internal ResourceCache GetOrCreate(RenderOptions options)
	{
		if (options == null)
		{
			// A null key is rejected before the lock is taken.
			throw new ArgumentNullException();
		}
		Monitor.Enter(syncRoot);
		try
		{
			if (cache == null)
			{
				cache = new System.Collections.Generic.Dictionary<RenderOptions, ResourceCache>();
			}
			if (!cache.TryGetValue(options, out var value))
			{
				value = new ResourceCache(options);
				cache[options] = value;
			}
			return value;
		}
		finally
		{
			Monitor.Exit(syncRoot);
		}
	}
}
