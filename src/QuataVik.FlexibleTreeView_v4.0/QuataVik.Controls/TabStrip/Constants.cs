/*
 * Declares the tab strip's shared types: callbacks for a collection change and a collection clear,
 * hit-test results, the kinds of item change, and handlers for item-changed and item-closing
 * events. Each is marked Browsable(false), which keeps it out of designer property browsing.
 */
namespace QuataVik.Controls.TabStrip
{
    [System.ComponentModel.Browsable(false)]
    public delegate void CollectionChange(int index, object value);
    [System.ComponentModel.Browsable(false)]
    public delegate void CollectionClear();

    [System.ComponentModel.Browsable(false)]
    public enum HitTestResult
    {
        CloseButton,
        MenuGlyph,
        TabItem,
        None
    }

    [System.ComponentModel.Browsable(false)]
    public delegate void TabStripItemChangedHandler(TabStripItemChangedEventArgs e);
    [System.ComponentModel.Browsable(false)]
    public delegate void TabStripItemClosingHandler(TabStripItemClosingEventArgs e);
   
    [System.ComponentModel.Browsable(false)]
    public enum TabStripItemChangeTypes
    {
        Added,
        Removed,
        Changed,
        SelectionChanged
    }
}
