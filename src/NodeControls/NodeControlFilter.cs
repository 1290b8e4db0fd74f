/*
 * Stores per-node visibility overrides for node controls as a two-level map, control then node,
 * allocated only once a real value is set. Unknown acts as "no override": setting it removes an
 * entry, and reading a missing entry returns it. A node marked VisibleForThisNodeOnly also changes
 * the answer for every other node of the same control. Clearing the whole filter raises onCleared.
 */
namespace QuataVik.FlexibleTreeView.NodeControls
{
    using QuataVik.FlexibleTreeView.Nodes;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class NodeControlFilter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<NodeControl, Dictionary<Node, eNodeControlVisibility>> Items;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TreeAction onCleared;

        public eNodeControlVisibility this[Node node, NodeControl control]
        {
            get
            {
                ArgumentChecks.RequireNotNull(node, ResourceStrings.Get(-552952651));
                ArgumentChecks.RequireNotNull(control, ResourceStrings.Get(-552951897));
                if (Items != null)
                {
                    Dictionary<Node, eNodeControlVisibility> dict;
                    if (Items.TryGetValue(control, out dict))
                    {
                        eNodeControlVisibility result;
                        if (dict.TryGetValue(node, out result)) return result;
                        // Once any node of this control is VisibleForThisNodeOnly, every node
                        // without its own entry reads as Hidden. Example: with A set to
                        // VisibleForThisNodeOnly, reading B gives Hidden and reading A gives
                        // VisibleForThisNodeOnly. This check scans all entries for the control.
                        if (dict.ContainsValue(eNodeControlVisibility.VisibleForThisNodeOnly)) return eNodeControlVisibility.Hidden;
                    }
                }
                return eNodeControlVisibility.Unknown;
            }
            set
            {
                ArgumentChecks.RequireNotNull(node, ResourceStrings.Get(-552952651));
                ArgumentChecks.RequireNotNull(control, ResourceStrings.Get(-552951897));
                if (Items == null)
                {
                    // Setting Unknown on an empty filter has nothing to remove, so no map is
                    // allocated.
                    if (value == eNodeControlVisibility.Unknown) return;
                    Items = new Dictionary<NodeControl, Dictionary<Node, eNodeControlVisibility>>();
                }

                Dictionary<Node, eNodeControlVisibility> dict;
                if (Items.TryGetValue(control, out dict))
                {
                    if (dict.ContainsKey(node))
                    {
                        // Unknown removes the override instead of storing it; an inner map left
                        // empty reads as Unknown for every node.
                        if (value == eNodeControlVisibility.Unknown) dict.Remove(node);
                        else dict[node] = value;
                        return;
                    }
                    if (value != eNodeControlVisibility.Unknown) dict.Add(node, value);
                    return;
                }
                else if (value != eNodeControlVisibility.Unknown)
                {
                    dict = new Dictionary<Node, eNodeControlVisibility>()
                    {
                        { node, value }
                    };
                    Items.Add(control, dict);
                }
            }
        }

        /// <summary>
        /// Drops all overrides for the control at once, including any VisibleForThisNodeOnly that
        /// was hiding other nodes.
        /// </summary>
        public void Remove(NodeControl control)
        {
            ArgumentChecks.RequireNotNull(control, ResourceStrings.Get(-552951897));
            if (Items != null)
            {
                if (Items.ContainsKey(control))
                    Items.Remove(control);
            }
        }
        public void Remove(Node node, NodeControl control)
        {
            ArgumentChecks.RequireNotNull(node, ResourceStrings.Get(-552952651));
            ArgumentChecks.RequireNotNull(control, ResourceStrings.Get(-552951897));
            if (Items != null)
            {
                Dictionary<Node, eNodeControlVisibility> dict;
                if (Items.TryGetValue(control, out dict))
                {
                    dict.Remove(node);
                }
            }
        }
        public void Clear()
        {
            if (Items != null)
            {
                Items.Clear();
                if (onCleared != null) onCleared();
            }
        }
    }
}
