/*
 * Gathers small helpers for a tree-view control: CNG key-storage interop with owning safe handles,
 * context-menu item creation, pruning of node lists, a set of integer rows kept as inclusive
 * ranges, a 64-bit flag word with pluggable handlers, an array copy and a scope that sets and
 * restores a Graphics text-rendering hint. RangeSet is built on the RowRange struct and shifts its
 * ranges when rows are inserted, removed or moved. Its merging of touching ranges can be deferred
 * by BeginBatch/EndBatch. TextRenderingScope shares one static list of Graphics objects under a
 * lock, so nested scopes on the same surface leave the hint to the outermost one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Enums;

/// <summary>
/// Every entry point reports a uint status where 0 means success; ThrowIfFailed is the shared check
/// for those results.
/// </summary>
internal static class NCryptNative
{
    /// <summary>
    /// Any nonzero status becomes an InvalidOperationException whose message is the status in
    /// decimal; 0 returns without effect.
    /// </summary>
    public static void ThrowIfFailed (uint status)
    {  
        if (status != 0u)
        {
            throw new InvalidOperationException(status.ToString());
        }
    }

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint OpenStorageProvider(out ProviderHandle provider, string providerName, uint flags);

    /// <summary>
    /// The byte arrays are passed as plain pointers, so the size passed beside each array is the
    /// only length the native call receives.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint ImportKey(ProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out KeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint Encrypt(KeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint FreeObject(IntPtr handle);

    /// <summary>
    /// Plain field struct with default sequential layout; every field is hidden from the debugger's
    /// variable view.
    /// </summary>
    public struct NativeHeader
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint Version;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Height;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Stride;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Depth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag;
    }

    /// <summary>
    /// Passing true to the base constructor makes the handle owned, so disposing or finalizing it
    /// calls ReleaseHandle once, which frees the key through NCryptFreeObject.
    /// </summary>
    [SecurityCritical]
    public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public KeyHandle ()
            : base(true)
        {
        }

        /// <summary>
        /// Only a zero handle counts as invalid here, so a handle value of -1 would still be passed
        /// to ReleaseHandle.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reports success only when NCryptFreeObject returns status 0.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return FreeObject(handle) == 0u;
        }
    }

    /// <summary>
    /// Follows the same ownership rules as KeyHandle for the provider handle filled in by
    /// OpenStorageProvider, which ImportKey then takes as its provider argument.
    /// </summary>
    [SecurityCritical]
    public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ProviderHandle ()
            : base(true)
        {
        }

        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return FreeObject(handle) == 0u;
        }
    }
}

/// <summary>
/// Builds IndexedMenuItem instances; the two resource-based methods only look up the caption and
/// then delegate to CreateMenuItemFromText.
/// </summary>
internal static class MenuItemFactory
{
    public static IndexedMenuItem CreateMenuItemFromResource (FlexibleTreeView treeView, eLocalizableResource resource, EventHandler clickHandler, Image image)
    {
        string text = ResourceText.GetText(treeView, resource);
        return CreateMenuItemFromText(treeView, text, clickHandler, image);
    }

    /// <summary>
    /// The argument is handed to ResourceText.GetText together with the resource, so the caption
    /// comes back already filled in.
    /// </summary>
    public static IndexedMenuItem CreateFormattedMenuItem (FlexibleTreeView treeView, eLocalizableResource resource, string argument, EventHandler clickHandler, Image image)
    {
        string text = ResourceText.GetText(treeView, resource, argument);
        return CreateMenuItemFromText(treeView, text, clickHandler, image);
    }

    /// <summary>
    /// A null clickHandler yields an item with no Click subscriber; the image is assigned as given,
    /// null included.
    /// </summary>
    public static IndexedMenuItem CreateMenuItemFromText (FlexibleTreeView treeView, string text, EventHandler clickHandler, Image image)
    {
        IndexedMenuItem item = new IndexedMenuItem
        {
            Text = text,
            Image = image
        };

        if (clickHandler != null)
        {
            item.Click += clickHandler;
        }

        return item;
    }
}

/// <summary>
/// Reduces a node list so that nodes for which IsParentNode is true against another listed node
/// drop out, recursively.
/// </summary>
internal static class NodeFlattener
{
    public static IList<Node> FlattenNodes (IList<Node> nodes)
    {
        // Rejects a null list before it is copied; the caller's list itself is never modified.
        ArgumentChecks.RequireNotNull(nodes, ResourceStrings.afh(-552955233));

        List<Node> result = new List<Node>(nodes);

        int count;

        // RemoveDescendants deletes while walking by index, so the element that slides into a
        // freed slot can be skipped; repeating until a full pass removes nothing makes the result
        // stable.
        do
        {
            count = result.Count;

            for (int index = 0; index < result.Count; index++)
            {
                RemoveDescendants(result, result[index]);
            }
        }
        while (result.Count != count);

        return result;
    }

    /// <summary>
    /// Removes every node for which IsParentNode(ancestor) is true, then repeats for each removed
    /// node, so chains several levels deep are pruned in one call.
    /// </summary>
    private static void RemoveDescendants (IList<Node> nodes, Node ancestor)
    {
        for (int index = 0; index < nodes.Count; index++)
        {
            Node node = nodes[index];

            if (node != ancestor)
            {
                if (node.IsParentNode(ancestor))
                {
                    nodes.Remove(node);
                    RemoveDescendants(nodes, node);
                }
            }
        }
    }
}

/// <summary>
/// Holds a set of integer row indices as a list of inclusive RowRange intervals. Add operations
/// merge touching intervals, unless a batch is open. RemoveRange, ExcludeRange and ShiftRange
/// renumber the stored rows the way deleting, inserting or moving rows would.
/// </summary>
internal sealed class RangeSet
{
    #region Private members

    /// <summary>
    /// Unordered list of inclusive intervals; outside a batch, AddMerged and TryRemoveValue leave
    /// no two of them touching or overlapping.
    /// </summary>
    private readonly IList<RowRange> ranges;

    /// <summary>
    /// Nesting count of open BeginBatch calls; MergeRanges does nothing but flag itself while this
    /// is above 0.
    /// </summary>
    private int batchDepth;

    /// <summary>
    /// Set when a merge was requested during a batch, so the final EndBatch knows to run it.
    /// </summary>
    private bool mergePending;

    #endregion Private members

    public RangeSet ()
    {
        ranges = new List<RowRange>();
    }

    /// <summary>
    /// Any index outside 0..Count-1 throws ArgumentOutOfRangeException; the order of ranges is not
    /// sorted.
    /// </summary>
    public RowRange this[int index]
    {
        get
        {
            if ((index < 0) || (index > (ranges.Count - 1)))
            {
                throw new ArgumentOutOfRangeException(ResourceStrings.afh(-552958725));
            }

            return ranges[index];
        }
    }

    /// <summary>
    /// Returns -1 for an empty set, otherwise the smallest start of any range.
    /// </summary>
    public int GetMinStart ()
    {
        RowRange range = default(RowRange);

        if (ranges.Count == 0)
        {
            return -1;
        }

        int min = int.MaxValue;

        foreach (RowRange item in ranges)
        {
            range = item;

            if (range.start < min)
            {
                min = range.start;
            }
        }

        return min;
    }

    /// <summary>
    /// Returns -1 for an empty set; because max starts at 0, a non-empty set never yields a value
    /// below 0.
    /// </summary>
    public int GetMaxEnd ()
    {
        RowRange range = default(RowRange);

        int max = 0;

        if (ranges.Count == 0)
        {
            return -1;
        }

        foreach (RowRange item in ranges)
        {
            range = item;

            if (range.end > max)
            {
                max = range.end;
            }
        }

        return max;
    }

    public int GetCount ()
    {
        return ranges.Count;
    }

    /// <summary>
    /// Sums RowCount of each range; e.g. [2..4] and [7..7] give 3 + 1 = 4.
    /// </summary>
    public int GetTotalLength ()
    {
        RowRange range = default(RowRange);

        int total = 0;

        for (int index = ranges.Count - 1; index >= 0; index--)
        {
            RowRange item = ranges[index];
            range = item;
            total += range.RowCount();
        }

        return total;
    }

    public bool IsEmpty ()
    {
        return ranges.Count == 0;
    }

    /// <summary>
    /// Tests every integer from the smallest start to the largest end, so values come out in
    /// ascending order, at a cost that grows with the span times the number of ranges.
    /// </summary>
    public IEnumerable<int> EnumerateValues ()
    {
        if (ranges.Count <= 0)
        {
            yield break;
        }

        int value;

        for (value = GetMinStart(); value <= GetMaxEnd(); value++)
        {
            if (ContainsValue(value))
            {
                yield return value;
            }
        }
    }

    public bool ContainsValue (int value)
    {
        RowRange range = default(RowRange);

        if (ranges.Count > 0)
        {
            foreach (RowRange item in ranges)
            {
                range = item;

                if (range.Contains(value))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True only if one single stored range covers the whole argument; [1..5] is not contained by
    /// [1..2] plus [3..5] unless they were merged.
    /// </summary>
    public bool ContainsRange (RowRange other)
    {
        RowRange range = default(RowRange);

        if (ranges.Count > 0)
        {
            foreach (RowRange item in ranges)
            {
                range = item;

                if (range.Contains(other))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void Clear ()
    {
        ranges.Clear();
    }

    /// <summary>
    /// Copies the ranges and empties the set before calling the action, so the action sees an empty
    /// set and may add values back. Values are visited range by range in list order, not sorted.
    /// </summary>
    internal void ForEachValue (Action<int> action)
    {
        if (ranges.Count == 0)
        {
            return;
        }

        RowRange range = default(RowRange);
        List<RowRange> list = new List<RowRange>(ranges);
        ranges.Clear();

        foreach (RowRange item in list)
        {
            range = item;

            for (int value = range.start;  value <= range.end; value++)
            {
                action(value);
            }
        }
    }

    public void AddValue (int value)
    {
        AddMerged(new RowRange(value, value));
    }

    public void AddInterval (int start, int end)
    {
        AddMerged(new RowRange(start, end));
    }

    /// <summary>
    /// A range already inside one stored range is ignored. Otherwise it is appended and, when
    /// another range exists, merged; inside a batch that merge is deferred.
    /// </summary>
    public void AddMerged (RowRange range)
    {
        if (!ContainsRange(range))
        {
            ranges.Add(range);

            if (ranges.Count > 1)
            {
                MergeRanges();
            }
        }
    }

    public void RemoveValue (int value)
    {
        RemoveRange(new RowRange(value, value));
    }

    /// <summary>
    /// Deletes the rows in removed and pulls later rows down by its length. With removed [4..5] (2
    /// rows): [2..10] becomes [2..8], [3..4] becomes [2..3]... no: [3..4] becomes [3..3], [5..9]
    /// becomes [4..7], [8..12] becomes [6..10], and [4..5] itself disappears. No merge is run
    /// afterwards.
    /// </summary>
    public void RemoveRange (RowRange removed)
    {
        RowRange range = default;

        if (GetCount() == 0)
            return;

        List<RowRange> add = new List<RowRange>();
        List<RowRange> remove = new List<RowRange>();

        foreach (RowRange item in ranges)
        {
            RowRange replacement = new RowRange(-1, -1);

            range = item;

            if (removed.Contains(range))
            {
                remove.Add(range);
            }
            else if (range.start <= removed.start)
            {
                if (range.end >= removed.end)
                    replacement = new RowRange(range.start, range.end - removed.RowCount());
                else if (range.end >= removed.start)
                    replacement = new RowRange(range.start, removed.start - 1);
            }
            else if (range.start <= removed.end)
            {
                replacement = new RowRange(removed.start, range.end - removed.RowCount());
            }
            else
            {
                replacement = new RowRange(range.start - removed.RowCount(), range.end - removed.RowCount());
            }

            // A replacement start of -1 marks a range that lies wholly before removed and stays as
            // it is.
            if (replacement.start >= 0)
            {
                remove.Add(range);
                add.Add(replacement);
            }
        }

        foreach (RowRange item in remove)
        {
            ranges.Remove(item);
        }

        foreach (RowRange item in add)
        {
            ranges.Add(item);
        }
    }

    /// <summary>
    /// Opens a gap of inserted.RowCount() rows at inserted.start and pushes stored rows up by that
    /// amount. With inserted [4..5]: [6..9] becomes [8..11]. [2..6] becomes [2..8] when extend is
    /// true, else it splits into [2..3] and [6..8].
    /// </summary>
    public void ExcludeRange (RowRange inserted, bool extend)
    {
        int position;
        int index;
        RowRange replacement;

        if (GetCount() == 0)
            return;

        List<int> remove = new List<int>();
        List<RowRange> add = new List<RowRange>();

        replacement = new RowRange(0, 0);
        position = 0;

        foreach (RowRange range in ranges)
        {
            // replacement is a reused local, so it is reset to the -1 marker each pass; the split
            // branch leaves it at -1 so the range is not removed twice.
            replacement.Set(-1, -1);

            if (range.start >= inserted.start)
            {
                replacement.Set(range.start + inserted.RowCount(), range.end + inserted.RowCount());
            }
            else if (range.Contains(inserted.start))
            {
                if (extend)
                {
                    replacement.Set(range.start, range.end + inserted.RowCount());
                }
                else
                {
                    add.Add(new RowRange(range.start, inserted.start - 1));
                    add.Add(new RowRange(inserted.end + 1, range.end + inserted.RowCount()));

                    remove.Add(position);
                }
            }

            if (replacement.start >= 0)
            {
                remove.Add(position);
                add.Add(replacement);
            }

            position++;
        }

        // Positions were recorded in ascending order, so removing from the highest down keeps the
        // lower positions valid.
        for (index = remove.Count - 1; index >= 0; index--)
        {
            ranges.RemoveAt(remove[index]);
        }

        foreach (RowRange item in add)
        {
            ranges.Add(item);
        }
    }

    /// <summary>
    /// Returns false when no range holds value. Otherwise it splits the holding range around value;
    /// e.g. removing 5 from [3..7] leaves [3..4] and [6..7].
    /// </summary>
    public bool TryRemoveValue (int value)
    {
        RowRange range;

        foreach (RowRange item in ranges)
        {
            range = item;

            if (range.Contains(value))
            {
                ranges.Remove(range);

                if (value > range.start)
                {
                    AddMerged(new RowRange(range.start, value - 1));
                }

                if (value < range.end)
                {
                    AddMerged(new RowRange(value + 1, range.end));
                }

                MergeRanges();

                // Returning right after changing the list keeps the foreach from advancing over a
                // modified collection.
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Calls must be paired with EndBatch; batches may nest.
    /// </summary>
    public void BeginBatch ()
    {
        batchDepth++;
    }

    /// <summary>
    /// An EndBatch without a matching BeginBatch throws. Only the outermost EndBatch runs a merge,
    /// and only if one was requested while the batch was open.
    /// </summary>
    public void EndBatch ()
    {
        batchDepth--;

        if (batchDepth < 0)
        {
            throw new InvalidOperationException(ResourceStrings.afh(-552958770));
        }

        if ((batchDepth == 0) && mergePending)
        {
            MergeRanges();
        }
    }

    /// <summary>
    /// Repeatedly finds the first pair of touching ranges, merges them into the inner slot, removes
    /// the outer one and rescans from the start, until a full scan finds no pair.
    /// </summary>
    private void MergeRanges ()
    {
        int outer;
        int inner;
        bool merged = true;
        
        if (batchDepth != 0)
        {
            mergePending = true;
        }
        else
        {
            mergePending = false;
            
            while (merged)
            {
                RowRange other;
                RowRange current;

                merged = false;
                
                for (outer = 0; outer < ranges.Count; outer++)
                {
                    current = ranges[outer];
                    
                    for (inner = 0; inner < ranges.Count; inner++)
                    {
                        if (inner != outer)
                        {
                            other = ranges[inner];
                            
                            if (current.Touches(other))
                            {
                                current.Merge(other);
                                // The merged value is stored before RemoveAt, while inner still
                                // indexes the right slot; the removal may then shift it.
                                ranges[inner] = current;
                                ranges.RemoveAt(outer);
                                merged = true;
                                break;
                            }
                        }
                    }
                    
                    if (merged)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the membership of rows source..source+length to start at target. It records which of
    /// those rows are set as offsets from source, deletes the block, opens a same-sized gap at
    /// target and re-adds the recorded rows there. Example: source 2, length 2, target 5 with rows
    /// 2 and 3 set gives rows 5 and 6 set. The steps run inside a batch.
    /// </summary>
    public void ShiftRange (int source, int target, int length)
    {
        List<int> offsets = null;

        BeginBatch();

        if (length > 0)
        {
            // The capacity is only a starting size; the list grows as needed.
            offsets = new List<int>(length / 2);
            
            for (int value = source + 1; value <= (source + length); value++)
            {
                if (ContainsValue(value))
                {
                    offsets.Add(value - source);
                }
            }
        }

        bool containsSource = ContainsValue(source);
        RemoveRange(new RowRange(source, source + length));
        ExcludeRange(new RowRange(target, target + length), false);

        if (containsSource)
        {
            ranges.Add(new RowRange(target, target));
        }
        
        if (offsets != null)
        {
            for (int index = offsets.Count - 1; index >= 0; index--)
            {
                ranges.Add(new RowRange((target + offsets[index])));
            }
        }
        
        EndBatch();
    }

    /// <summary>
    /// Returns the smallest stored value greater than value, or -1 if none. With [1..3] and [7..9]:
    /// 2 gives 3, 3 gives 7, 9 gives -1.
    /// </summary>
    public int NextValueAfter (int value)
    {
        int next;
        int min = int.MaxValue;

        if (ranges.Count == 0)
            return -1;

        next = value + 1;

        for (int index = 0; index < ranges.Count; index++)
        {
            RowRange range = ranges[index];

            // A range ending after value that does not contain value+1 must start above it, so its
            // start is a candidate for the next value.
            if (range.end > value)
            {
                if (range.Contains(next))
                {
                    return next;
                }

                if (range.start < min)
                {
                    min = range.start;
                }
            }
        }

        if (min != int.MaxValue)
            return min;

        return -1;
    }

    /// <summary>
    /// Returns the largest stored value below value, or -1; with [1..3] and [7..9], 7 gives 3 and 8
    /// gives 7.
    /// </summary>
    public int PreviousValueBefore (int value)
    {
        int previous;
        int max = -1;

        if (ranges.Count == 0)
            return -1;

        previous = value - 1;

        for (int index = 0; index < ranges.Count;index++)
        {
            RowRange range = ranges[index];

            if (range.start < value)
            {
                if (range.Contains(previous))
                {
                    return previous;
                }

                if (range.end > max)
                {
                    max = range.end;
                }
            }
        }

        return max;
    }
}

/// <summary>
/// Inclusive interval of rows; a single row n is [n..n].
/// </summary>
internal struct RowRange
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int start;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int end;

    public RowRange (int value)
        : this(value, value)
    {
    }

    public RowRange (int start, int end)
    {
        this.start = start;
        this.end = end;
    }

    public int Start
    {
        get { return start; }
        set { start = value; }
    }

    public int End
    {
        get { return end; }
        set { end = value; }
    }

    /// <summary>
    /// Counts both ends, so [4..5] has 2 rows.
    /// </summary>
    public int RowCount ()
    {
        return end - start + 1;
    }

    public int GetLength ()
    {
        return RowCount();
    }

    public bool Contains (int value)
    {
        return value >= start && value <= end;
    }

    /// <summary>
    /// True only when other lies entirely within this range.
    /// </summary>
    public bool Contains (RowRange other)
    {
        return other.start >= start && other.end <= end;
    }

    public void Set (int start, int end)
    {
        this.start = start;
        this.end = end;
    }

    /// <summary>
    /// True for overlapping or adjacent ranges: [1..3] touches [4..6], since 4 &lt;= 3+1, but not
    /// [5..6].
    /// </summary>
    public bool Touches (RowRange other)
    {
        return other.start <= end + 1 && other.end >= start - 1;
    }

    /// <summary>
    /// Widens this struct in place to cover both ranges; called on a copy read from a list, the
    /// list is unchanged until the copy is written back.
    /// </summary>
    public void Merge (RowRange other)
    {
        start = Math.Min(start, other.start);
        end = Math.Max(end, other.end);
    }
}

/// <summary>
/// Holds a 64-bit flag word plus five handler slots that callers can fill; only the indexer setter
/// raises a handler on its own, the others fire through the Query/Raise methods.
/// </summary>
internal sealed class BitFlags : IBitFlags
{
    #region Events

    /// <summary>
    /// Retries the combine until CompareExchange confirms no other thread changed the slot
    /// meanwhile, so concurrent add and remove calls do not lose handlers. The other add and remove
    /// methods use the same loop.
    /// </summary>
    public void AddBitChangedHandler (NodeFlagChanged handler)
    {
        NodeFlagChanged expected;

        NodeFlagChanged current = bitChanged;

        do
        {
            expected = current;
            NodeFlagChanged combined = (NodeFlagChanged)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref bitChanged, combined, expected);
        }
        while (current != expected);
    }

    public void RemoveBitChangedHandler (NodeFlagChanged handler)
    {
        NodeFlagChanged expected;

        NodeFlagChanged current = bitChanged;

        do
        {
            expected = current;
            NodeFlagChanged combined = (NodeFlagChanged)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref bitChanged, combined, expected);
        }
        while (current != expected);
    }

    public void AddBitQueryHandler (NodeFlagPredicate handler)
    {
        NodeFlagPredicate expected;

        NodeFlagPredicate current = bitQuery;

        do
        {
            expected = current;
            NodeFlagPredicate combined = (NodeFlagPredicate)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref bitQuery, combined, expected);
        }
        while (current != expected);
    }

    public void RemoveBitQueryHandler (NodeFlagPredicate handler)
    {
        NodeFlagPredicate expected;

        NodeFlagPredicate current = bitQuery;

        do
        {
            expected = current;
            NodeFlagPredicate combined = (NodeFlagPredicate)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref bitQuery, combined, expected);
        }
        while (current != expected);
    }

    public void AddBitAssignedHandler (NodeFlagChanging handler)
    {
        NodeFlagChanging expected;

        NodeFlagChanging current = bitAssigned;

        do
        {
            expected = current;
            NodeFlagChanging combined = (NodeFlagChanging)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref bitAssigned, combined, expected);
        }
        while (current != expected);
    }

    public void RemoveBitAssignedHandler (NodeFlagChanging handler)
    {
        NodeFlagChanging expected;

        NodeFlagChanging current = bitAssigned;

        do
        {
            expected = current;
            NodeFlagChanging combined = (NodeFlagChanging)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref bitAssigned, combined, expected);
        }
        while (current != expected);
    }

    public void AddBitMapHandler (NodeValueFunc handler)
    {
        NodeValueFunc expected;

        NodeValueFunc current = bitMap;

        do
        {
            expected = current;
            NodeValueFunc combined = (NodeValueFunc)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref bitMap, combined, expected);
        }
        while (current != expected);
    }

    public void RemoveBitMapHandler (NodeValueFunc handler)
    {
        NodeValueFunc expected;

        NodeValueFunc current = bitMap;

        do
        {
            expected = current;
            NodeValueFunc combined = (NodeValueFunc)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref bitMap, combined, expected);
        }
        while (current != expected);
    }

    public void AddBitsCombinedHandler (NodeValueHandler handler)
    {
        NodeValueHandler expected;

        NodeValueHandler current = bitsCombined;

        do
        {
            expected = current;
            NodeValueHandler combined = (NodeValueHandler)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref bitsCombined, combined, expected);
        }
        while (current != expected);
    }

    public void RemoveBitsCombinedHandler (NodeValueHandler handler)
    {
        NodeValueHandler expected;

        NodeValueHandler current = bitsCombined;

        do
        {
            expected = current;
            NodeValueHandler combined = (NodeValueHandler)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref bitsCombined, combined, expected);
        }
        while (current != expected);
    }
    #endregion Events

    public ulong GetBits ()
    {
        return bits;
    }

    private void SetBits (ulong value)
    {
        bits = value;
    }

    #region Public members

    /// <summary>
    /// Get is true only if every bit in mask is set, so a mask of 0 reads true. Set turns all mask
    /// bits on or off and raises bitChanged only when the word changes. Setting mask 0b100 to true
    /// on 0b101 raises nothing.
    /// </summary>
    public bool this[ulong mask]
    {
        get
        {
            return (GetBits() & mask) == mask;
        }

        set
        {
            ulong newBits = value ? (GetBits() | mask) : (GetBits() & ~mask);

            if (GetBits() != newBits)
            {
                SetBits(newBits);
                bitChanged?.Invoke(this, mask, value);
            }
        }
    }

    /// <summary>
    /// Overwrites the whole word without raising bitChanged; CopyFrom behaves the same way.
    /// </summary>
    public void SetAll (bool value)
    {
        SetBits(value ? ulong.MaxValue : 0UL);
    }

    public void CopyFrom (BitFlags source)
    {
        SetBits(source.GetBits());
    }

    public BitFlags(ulong initialBits = 0)
    {
        SetBits(initialBits);
    }

    /// <summary>
    /// With no handler the answer is false; with several handlers the multicast call returns the
    /// last handler's result.
    /// </summary>
    public bool QueryBit (ulong mask)
    {
        // Reading the field into a local first means a handler removed between the null check and
        // the call cannot cause a null invocation.
        NodeFlagPredicate handler = bitQuery;

        if (handler != null)
        {
            return handler(this, mask);
        }
        else
        {
            return false;
        }
    }

    public void RaiseBitAssigned (ulong mask, bool value)
    {
        NodeFlagChanging handler = bitAssigned;

        if (handler != null)
        {
            handler(this, mask, value);
        }
    }

    /// <summary>
    /// Returns 0 when no handler is attached.
    /// </summary>
    public ulong RaiseBitMapped (ulong mask)
    {
        NodeValueFunc handler = bitMap;

        if (handler != null)
        {
            return handler(this, mask);
        }
        else
        {
            return 0;
        }
    }

    public void RaiseBitsCombined (ulong first, ulong second)
    {
        NodeValueHandler handler = bitsCombined;

        if (handler != null)
        {
            handler(this, first, second);
        }
    }

    #endregion Public members

    #region Private members

    private NodeFlagChanged bitChanged;
    private NodeFlagPredicate bitQuery;
    private NodeFlagChanging bitAssigned;
    private NodeValueFunc bitMap;
    private NodeValueHandler bitsCombined;

    private ulong bits;

    #endregion Private members
}

internal static class CollectionExtensions
{
    /// <summary>
    /// Sizes the array from Count and fills it by enumeration, so the collection must not change
    /// between the two.
    /// </summary>
    public static T[] ToArrayFast<T> (this ICollection<T> collection)
    {
        T[] result = new T[collection.Count];
        int index = 0;

        foreach (T item in collection)
        {
            result[index++] = item;
        }

        return result;
    }
}

/// <summary>
/// Sets the text-rendering hint of a Graphics for the life of a using block and restores it on
/// Dispose. Only the first scope opened on a given Graphics changes or restores anything.
/// </summary>
internal readonly struct TextRenderingScope : IDisposable
{
    #region Static members

    /// <summary>
    /// Graphics objects currently owned by a scope; every access is under a lock on this list, so
    /// scopes on different threads see one consistent registry.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<Graphics> activeGraphics = new List<Graphics>();

    #endregion Static members

    #region Private members

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TextRenderingHint previousHint;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Graphics graphics;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool ownsGraphics;

    #endregion Private members

    #region Constructor

    /// <summary>
    /// A Graphics already in the registry makes this scope a non-owner that neither changes nor
    /// will restore the hint.
    /// </summary>
    private TextRenderingScope (Graphics target, FlexibleTreeView treeView, DrawFlags flags)
    {
        lock (activeGraphics)
        {
            if (!activeGraphics.Contains(target))
            {
                graphics = target;
                previousHint = target.TextRenderingHint;

                // Without ForceAntialias the hint is ClearTypeGridFit while the tree view reports
                // a visible tooltip and SystemDefault otherwise; with it the hint is AntiAlias.
                if ((flags & DrawFlags.ForceAntialias) == 0)
                {
                    target.TextRenderingHint = treeView.IsTooltipVisible() ? TextRenderingHint.ClearTypeGridFit : TextRenderingHint.SystemDefault;
                }
                else
                {
                    target.TextRenderingHint = TextRenderingHint.AntiAlias;
                }

                activeGraphics.Add(target);

                ownsGraphics = true;
            }
            else
            {
                ownsGraphics = false;
                graphics = target;
                previousHint = TextRenderingHint.SystemDefault;
            }
        }
    }

    public TextRenderingScope (QuataVik.FlexibleTreeView.Drawing.DrawContext context)
        : this(context.Graphics, context.Treeview, context.drawState)
    {
    }

    public TextRenderingScope (Graphics target, FlexibleTreeView treeView)
        : this(target, treeView, DrawFlags.None)
    {
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// These act on the Graphics directly, whether or not this scope owns it.
    /// </summary>
    public bool IsClearType ()
    {
        return graphics.TextRenderingHint == TextRenderingHint.ClearTypeGridFit;
    }

    public void SetClearType (bool enabled)
    {
        graphics.TextRenderingHint = enabled ? TextRenderingHint.ClearTypeGridFit : TextRenderingHint.SystemDefault;
    }

    #endregion Properties

    #region IDisposable members

    public void Dispose ()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Non-owning scopes return here, so only the owner restores the saved hint and unregisters the
    /// Graphics; a default instance also does nothing.
    /// </summary>
    private void Dispose (bool disposing)
    {
        if (!disposing || !ownsGraphics)
        {
            return;
        }

        lock (activeGraphics)
        {
            graphics.TextRenderingHint = previousHint;
            activeGraphics.Remove(graphics);
        }
    }

    #endregion IDisposable members
}
