using System.Drawing;

namespace QuataVik.FlexibleTreeView.NodeControls
{
	/// <summary>
	/// The first argument of ProposePreferredSize is the node control that makes the proposal.
	/// </summary>
	public interface IAttachableControl
	{
		void ProposePreferredSize(NodeControl sender, Size preferredSize);
	}

	/// <summary>
	/// Marks a node control that the treeview draws after the other node controls of the node, on top of them.
	/// </summary>
	public interface IDrawPrioritizedControl
	{
	}

	/// <summary>
	/// Disabled is 0 and so is the default. ShortcutKey has the same value, so the two cannot be
	/// told apart.
	/// </summary>
	public enum eEditStartMode
	{
		Disabled = 0,
		Click = 1,
		ClickOnSelected = 2,
		// EditableControl.CanStartEdit: with this mode a click starts no edit, only the EditHotKey does (Disabled).
		ShortcutKey = Disabled
	}

	public enum eNodeControlChangeType
	{
		Content = 0,
		ControlInserted = 1,
		ControlRemoved = 2,
		Look = 3,
		Font = 4,
		ColumnId = 5,
		Align = 6,
		Padding = 7,
		FillFreeSpace = 8,
		Visible = 9,
		Style = 10,
		VirtualMode = 11,
		DataFieldName = 12,
		DisplayFormat = 13,
		AutoExpand = 14,
		AllowExpand = 15,
		TitleBottomPadding = 16,
		ShowTitleWhenExpanded = 17,
		DescriptionDataFieldName = 18,
		DescriptionDisplayFormat = 19,
		UseStateImages = 20,
		WrapMode = 21,
		Wrap = 22,
		ColumnSpan = 23,
		IsVolatileSize = 24,
		Visibility = 25
	}

	public enum eNodeControlFilterMode
	{
		Disabled = 0,
		Static = 1,
		Dynamic = 2,
		UseVisibility = 3
	}

	/// <summary>
	/// Unknown is 0, the value of a field that was never set.
	/// </summary>
	public enum eNodeControlVisibility
	{
		Unknown = 0,
		Visible = 1,
		Hidden = 2,
		VisibleForThisNodeOnly = 3
	}
}
