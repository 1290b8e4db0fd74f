/*
 * A ToolStripMenuItem that carries an integer order, written by SetIndex and read by Index; it is
 * zero until set.
 */
using System.Diagnostics;
using System.Windows.Forms;

internal sealed class IndexedMenuItem : ToolStripMenuItem
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int menuOrder;
    public int Index()
    {
        return menuOrder;
    }
    public void SetIndex(int value)
    {
        menuOrder = value;
    }
}
