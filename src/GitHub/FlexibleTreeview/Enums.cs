using System;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Auto expand mode while dragging
    /// </summary>
    public enum eDragAutoExpandMode
    {
        /// <summary>
        /// No auto expand
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// Auto expand if user expands expandable node ( +/- sign ) is clicked
        /// </summary>
        PlusMinus = 1,

        /// <summary>
        /// Auto expand if user expands expandable node ( +/- sign ) is clicked or a node is hovered for a long time
        /// </summary>
        PlusMinusAndNodeBody = 2,
    };
   
    /// <summary>
    /// A column image alignment
    /// </summary>
    public enum eColumnImageAlign
    {
        /// <summary>
        /// Left aligned
        /// </summary>
        Left = 0,
        /// <summary>
        /// Centered
        /// </summary>
        Center = 1,
        /// <summary>
        /// Right aligned
        /// </summary>
        Right = 2
    };

    /// <summary>
    /// Represents border enum values
    /// </summary>
    [FlagsAttribute]
    public enum eBorder
    {
        /// <summary>
        /// No borders
        /// </summary>
        None = 0,
        /// <summary>
        /// All borders
        /// </summary>
        All = eBorder.Left | eBorder.Top | eBorder.Right | eBorder.Bottom,
        /// <summary>
        /// Left
        /// </summary>
        Left = 1,
        /// <summary>
        /// Top
        /// </summary>
        Top = 2,
        /// <summary>
        /// Right
        /// </summary>
        Right = 4,
        /// <summary>
        /// Bottom
        /// </summary>
        Bottom = 8
    }

    /// <summary>
    /// Drop position
    /// </summary>
    public enum eDropPosition
    {
        /// <summary>
        /// Inside is the first member, so it is the default value.
        /// </summary>
        Inside,
        Before,
        After
    }

    /// <summary>
    /// Drop action representation 
    /// </summary>
    public enum eDropAction
    {
        /// <summary>
        /// Notify is 0 and is the default. The following members take the values 1, 2 and 3.
        /// </summary>
        Notify = 0,
        AutoMove,
        AutoCopy,
        AutoMoveOrCopy,
    }

    public enum eCompareResult
    {
        /// <summary>
        /// The values follow the -1/0/1 sign convention of comparison results.
        /// </summary>
        Higher = -1,
        Equal = 0,
        Lower = 1,
    }

    public enum eHorizontalSideAlignment
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named member.
        /// </summary>
        Left = 1,
        Right = 2
    }
}
