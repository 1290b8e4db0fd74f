/*
 * Keeps one PeriodicNotifier per ID in a shared static list and reference-counts listeners on it.
 * Subscribe finds or creates the notifier for an ID, and Unsubscribe removes the listener, then
 * drops and disposes the notifier once it has no listeners left. All list access happens under a
 * lock on the list.
 */
using System.Collections.Generic;

internal static class HandlerRegistry
{
    private static readonly List<PeriodicNotifier> Handlers = new List<PeriodicNotifier>();

    /// <summary>
    /// Matches an entry by GetInterval equal to the ID; with autoAdd, a miss creates and stores a
    /// new notifier under the same lock, so two callers can't add duplicates.
    /// </summary>
    private static PeriodicNotifier FindHandler(int TreeViewID, bool autoAdd)
    {
        lock (Handlers)
        {
            foreach (PeriodicNotifier EventHandler in Handlers)
                if (EventHandler.GetInterval() == TreeViewID)
                    return EventHandler;

            if (autoAdd)
            {
                var retVal = new PeriodicNotifier(TreeViewID);
                Handlers.Add(retVal);
                return retVal;
            }

            return null;
        }
    }

    public static void Subscribe(int TreeViewID, ValueCallback treeView)
    {
        FindHandler(TreeViewID, true).AddListener(treeView);
    }

    public static void Unsubscribe(int TreeViewID, ValueCallback treeView)
    {
        // The lock is held across lookup and removal so a Subscribe can't attach to a notifier
        // that is being disposed; re-entering it inside FindHandler is allowed because Monitor
        // locks are reentrant.
        lock (Handlers)
        {
            var eventHndler = FindHandler(TreeViewID, false);
            if (eventHndler != null)
            {
                eventHndler.RemoveListener(treeView);
                if (!eventHndler.HasListeners())
                {
                    Handlers.Remove(eventHndler);
                    eventHndler.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Never creates a notifier, and returns null when the ID has none.
    /// </summary>
    public static PeriodicNotifier FindChannel(int TreeViewID)
    {
        return FindHandler(TreeViewID, false);
    }
}
