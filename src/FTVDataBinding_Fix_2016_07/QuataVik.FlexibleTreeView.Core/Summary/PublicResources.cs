/*
 * Declares the summary types: the operation enum, a cloneable summary item, and list-based summary
 * storage. Each summary item is tied to a tree view, column and bound control, and carries layout,
 * style and a draw method.
 */
using System.Drawing;
using QuataVik.FlexibleTreeView.Column;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Themes;
using System.Collections;

namespace QuataVik.FlexibleTreeView.Summary
{
    /// <summary>
    /// None is 0, so a default-initialized field of this type reads as None.
    /// </summary>
    public enum eSummaryOperation
    {
        None,
        Count,
        Max,
        Min,
        Average,
        Sum,
        Custom
    }
    /// <summary>
    /// Clone from ICloneable returns object, so callers must cast the copy back to ISummaryItem.
    /// </summary>
    public interface ISummaryItem : System.ICloneable
    {
        FlexibleTreeView Treeview { get; }
        eSummaryOperation Operation { get; set; }
        BindableControl NodeControl { get; set; }
        TreeColumn Column { get; set; }
        bool Wrap { get; set; }
        bool IncludeChildrenNodes { get; set; }
        bool Stretch { get; set; }
        bool Visible { get; set; }
        int Width { get; set; }

        DisplayFormat DisplayFormat { get; }
        eHorizontalSideAlignment Alignment { get; set; }
        StringAlignment TextAlignment { get; set; }
        Image Image { get; set; }
        eImageAlign ImageAlign { get; set; }

        Color BorderColor { get; set; }
        ColorGradient BackgroundColor { get; set; }

        void Draw(Nodes.Node pNode, DrawContext pContext);
    }
    /// <summary>
    /// IList already extends ICollection, so listing both adds no extra members to implement.
    /// </summary>
    public interface ISummaryStorage : ICollection, IList
    {
        FlexibleTreeView Treeview { get; }
        bool Visible { get; set; }
    }
    /// <summary>
    /// Interface representing multilevel summary collection.
    /// </summary>
    public interface IMultiLevelSummary : ICollection, IList, ISummaryStorage
    {
        /// <summary>
        /// Summary levels count.
        /// </summary>
        int LevelsCount { get; set; }
    }
}
