/*
 * Keeps the ordered list of node controls that belong to one tree view and binds each control to
 * that tree view as it enters or leaves the list. Every insert, remove, replace and clear goes
 * through the overridden Collection hooks, so each control is bound or unbound and a change
 * notification is raised. Listeners are kept in one delegate chain; that same chain is handed to
 * each control through BindHost, so a control's own changes reach the same listeners as list
 * changes. At most one NodePlusMinus may be in the list, and it is tracked separately so it can be
 * found without a search.
 */
namespace QuataVik.FlexibleTreeView.NodeControls
{
    using QuataVik.FlexibleTreeView.Controls.ControlContainer;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Threading;

    public class NodeControlCollection : Collection<NodeControl>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FlexibleTreeView Treeview;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private NodeControlChanged OnChanged;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private NodePlusMinus _PlusMinus;

        internal NodeControlCollection(FlexibleTreeView treeview)
        {
            Treeview = treeview;
        }

        internal void AddChangeHandler(NodeControlChanged handler)
        {
            NodeControlChanged oldValue;
            NodeControlChanged newValue;
            // Compare-and-swap loop: if another thread replaced the chain between the read and the
            // exchange, the exchange fails and the combine is retried on the newer chain, so no
            // handler is lost.
            do
            {
                oldValue = OnChanged;
                newValue = (NodeControlChanged)Delegate.Combine(oldValue, handler);
            }
            while (Interlocked.CompareExchange(ref OnChanged, newValue, oldValue) != oldValue);
        }
        internal void RemoveChangeHandler(NodeControlChanged handler)
        {
            NodeControlChanged oldValue;
            NodeControlChanged newValue;
            // Same retry loop as AddChangeHandler, removing instead of combining.
            do
            {
                oldValue = OnChanged;
                newValue = (NodeControlChanged)Delegate.Remove(oldValue, handler);
            }
            while (Interlocked.CompareExchange(ref OnChanged, newValue, oldValue) != oldValue);
        }

        internal NodePlusMinus GetPlusMinus()
        {
            return _PlusMinus;
        }
        private void SetPlusMinus(NodePlusMinus value)
        {
            _PlusMinus = value;
        }
        private void RaiseOnInternalChanged(NodeControl control, eNodeControlChangeType changeType, object changedItem)
        {
            if (OnChanged != null) OnChanged(control, changeType, changedItem);
        }

        protected override void ClearItems()
        {
            // Removing one at a time through RemoveAt runs RemoveItem for each control, so each is
            // unbound and reports ControlRemoved; the update bracket lets the tree view handle the
            // burst together.
            Treeview.BeginUpdate();
            try
            {
                // Removing from the end keeps the remaining indexes stable and avoids shifting
                // elements.
                while (Count > 0)
                    RemoveAt(Count - 1);
            }
            finally
            {
                Treeview.EndUpdate();
            }
        }
        protected override void InsertItem(int index, NodeControl item)
        {
            if (item == null)
                throw new ArgumentNullException();

            // A control already bound to this tree view is not inserted again; the call does
            // nothing.
            if (item.Treeview != Treeview)
            {
                NodePlusMinus plusMinus;
                // Only one NodePlusMinus is allowed; a second one is rejected before anything in
                // either list changes.
                if ((plusMinus = item as NodePlusMinus) != null && GetPlusMinus() != null)
                    throw new InvalidOperationException(ResourceStrings.Get(-552951500));
                // A control can belong to only one tree view, so it is first taken out of its
                // previous tree view's list, which unbinds it there.
                NodeControlCollection itemLastCollection = item.Treeview?.NodeControls;
                if (itemLastCollection != null)
                    itemLastCollection.Remove(item);

                base.InsertItem(index, item);
                if (plusMinus != null)
                {
                    SetPlusMinus(plusMinus);
                }

                // Binding after the base insert means the control is already in the list when it
                // starts reporting changes through this collection.
                item.BindHost(Treeview, new NodeControlChanged(RaiseOnInternalChanged));
                RaiseOnInternalChanged(item, eNodeControlChangeType.ControlInserted, null);
            }
        }
        protected override void RemoveItem(int index)
        {
            NodeControl node = this[index];
            base.RemoveItem(index);
            // Frees the plus-minus slot so another NodePlusMinus can be inserted later.
            if (node is NodePlusMinus)
                SetPlusMinus(null);

            // Unbinding with null host and null handler detaches the control from this tree view
            // and from the listener chain.
            node.BindHost(null, null);
            RaiseOnInternalChanged(node, eNodeControlChangeType.ControlRemoved, null);
        }
        protected override void SetItem(int index, NodeControl item)
        {
            // Checked first so a null item fails before the old control is removed.
            ArgumentChecks.RequireNotNull(item, ResourceStrings.Get(-552958650));
            Treeview.BeginUpdate();
            try
            {
                // Replacing as remove then insert unbinds the old control and binds the new one,
                // raising ControlRemoved then ControlInserted inside one update bracket.
                RemoveAt(index);
                InsertItem(index, item);
            }
            finally
            {
                Treeview.EndUpdate();
            }
        }
    }
}
