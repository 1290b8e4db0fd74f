using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Summaries.Collections;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Summaries.Items;
using QuataVik.FlexibleTreeView.Events.NodeControls;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Generic contract for objects that carry a readable and writable identifier of type T;
    /// nothing in it keeps identifiers unique.
    /// </summary>
    public interface IIndexable<T>
    {
        #region Properties

            T Id { get; set; }

        #endregion
    }
}
