/*
 * Event arguments that carry the changed node and the kind of change, passing the boolean
 * unchanged to the MultiStageEventArgs constructor.
 */
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Nodes;

internal class NodeChangeEventArgs : MultiStageEventArgs
{
    private readonly Node node;

    private readonly eNodeChangeType changeType;

    internal NodeChangeEventArgs(Node a, eNodeChangeType e, bool m)
        : base(m)
    {
        node = a;
        changeType = e;
    }

    public Node GetNode()
    {
        return node;
    }

    public eNodeChangeType GetChangeType()
    {
        return changeType;
    }
}
