/*
 * Base contract that every editor contract in this namespace extends. Its members copy the names
 * and types of a Windows Forms Control (visibility, focus, font, parent, location, size, focus and
 * key events), so a Control subclass gets most of them by inheritance. The tree can then place,
 * show, focus and listen to any editor through this one type.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using QuataVik.FlexibleTreeView.Components.ScrollBars;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Text;
using QuataVik.FlexibleTreeView.Columns.Base;
using QuataVik.FlexibleTreeView.Collections;
using QuataVik.FlexibleTreeView.Themes;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Columns;
using QuataVik.FlexibleTreeView.Controls.TabStrip;
using QuataVik.FlexibleTreeView.DataBinding;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.NodeControls;
using QuataVik.FlexibleTreeView.DragDrop;
using QuataVik.FlexibleTreeView.Events.Columns;
using QuataVik.FlexibleTreeView.Summaries.Collections;
using QuataVik.FlexibleTreeView.Summaries;
using QuataVik.FlexibleTreeView.Summaries.DataProviders;
using QuataVik.FlexibleTreeView.Text.Html;
using QuataVik.FlexibleTreeView.Components.Tooltips;
using QuataVik.FlexibleTreeView.Columns.Controls;
using QuataVik.FlexibleTreeView.Enums;

namespace QuataVik.FlexibleTreeView.Components.Editors
{
	public interface IEditorControl
	{
		bool Visible { get; set; }

		bool Focused { get; }

		Font Font { get; set; }

		Control Parent { get; set; }

		Point Location { get; set; }

		int Width { get; set; }

		int Height { get; set; }

		/// <summary>
		/// A general content change signal, kept apart from the type-specific events such as
		/// ValueChanged or TextChanged in the derived contracts.
		/// </summary>
		event EventHandler ContentChanged;

		event EventHandler LostFocus;

		event KeyEventHandler KeyDown;

		event KeyPressEventHandler KeyPress;

		bool Focus();

		/// <summary>
		/// Passed by ref: the caller supplies a proposed width and the editor may overwrite it with
		/// the width it wants, so the caller must read the variable again after the call.
		/// </summary>
		void GetPreferredWidth(ref int proposedWidth);

		void BeforeShow();
	}
}
