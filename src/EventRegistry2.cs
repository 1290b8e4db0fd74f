/*
 * Keeps one multicast delegate per key. Handlers added under an existing key are combined with the
 * stored delegate, and a key is dropped once its last handler is removed, so lookups return null
 * for keys with no handlers.
 */
using System;
using System.Collections.Generic;

internal sealed class EventRegistry2<T0>
{
    private readonly Dictionary<T0, object> handlers;

    public EventRegistry2()
    {
        handlers = new Dictionary<T0, object>();
    }

    /// <summary>
    /// TryGetValue leaves value null for a missing key, and the as cast also gives null when the
    /// stored delegate is not an R, so callers get null instead of an exception.
    /// </summary>
    public R ResolveHandler<R>(T0 a) where R : class
    {
        object value;
        handlers.TryGetValue(a, out value);
        return value as R;
    }

    public EventHandler GetEventHandler(T0 a)
    {
        return ResolveHandler<EventHandler>(a);
    }

    public void AddHandler(T0 a, Delegate e)
    {
        if (handlers.ContainsKey(a))
        {
            Delegate left = (Delegate)handlers[a];
            handlers[a] = Delegate.Combine(left, e);
            return;
        }
        handlers.Add(a, e);
    }

    public void RemoveHandler(T0 a, Delegate e)
    {
        if (handlers.ContainsKey(a))
        {
            Delegate @delegate = (Delegate)handlers[a];
            // Delegate.Remove returns null once the invocation list is empty, and the key is then
            // deleted so that ContainsKey stays false for keys with no handlers.
            @delegate = Delegate.Remove(@delegate, e);
            if (@delegate != null)
            {
                handlers[a] = @delegate;
            }
            else
            {
                handlers.Remove(a);
            }
        }
    }
}
