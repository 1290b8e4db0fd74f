/*
 * A dialog for editing the summary items at one hit-tested place in a FlexibleTreeView: either a
 * single node's summaries or a summary collection, optionally limited to one column. On load, each
 * matching item is cloned into a checkable node of the left list, and the live items are kept in
 * originalItems. Every edit (operation, alignment, stretch, wrap, include-children, visibility,
 * order, add, remove) changes only the clone behind the focused node. UpdateControls reloads the
 * operation drop-down and the option controls from the focused clone. Nothing is written to the
 * summary collection or the levels count until OnOkClick, which swaps the originals for the list's
 * items in list order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Summaries;
using QuataVik.FlexibleTreeView.Controls.TreeComboBox;
using QuataVik.FlexibleTreeView.Summaries.Items;
using QuataVik.FlexibleTreeView.Summaries.Collections;
using QuataVik.FlexibleTreeView.Summaries.DataProviders;

using System.Diagnostics;
using QuataVik.FlexibleTreeView.NodeControls;
using QuataVik.FlexibleTreeView.Controls;
using QuataVik.FlexibleTreeView.Events.Treeviews;

internal sealed partial class SummaryEditorForm : Form
{
	/// <summary>
	/// The tree whose summaries are edited. It supplies the theme, data providers and localized
	/// text, and it receives the result on OK.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly FlexibleTreeView treeView;

	/// <summary>
	/// The place the dialog was opened for. When Node is set, node summaries are edited; otherwise
	/// SummaryCollection is. A non-null Column limits the items shown to that column.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private HitTestResult hitTestResult;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IContainer components;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlexibleTreeView itemsTreeView;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NodeCheckBox itemCheckBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NodeTextBox itemTextBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Button cancelButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Label levelsCountLabel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NumericUpDown levelsCountUpDown;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Label summaryTypeLabel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CheckBox wrapCheckBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Button okButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton moveUpButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton addButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton moveDownButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlexibleTreeView operationsTreeView;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TreeComboBox operationComboBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CheckBox stretchCheckBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Label summaryAlignmentLabel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private GroupBox alignmentGroupBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Label textAlignmentLabel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton textCenterButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton textRightButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton summaryRightButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton textLeftButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton summaryLeftButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CheckBox includeChildrenCheckBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Panel separatorPanel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NodeTextBox operationTextBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlatButton removeButton;

	/// <summary>
	/// The live items shown at load, not their clones. OK removes exactly these by reference, so
	/// items of other columns stay in the collection.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Collection<ISummaryItem> originalItems = new Collection<ISummaryItem>();

	public SummaryEditorForm(FlexibleTreeView flexibleTreeView, HitTestResult hitTestResult)
	{
		InitializeComponent();
		treeView = flexibleTreeView;
		this.hitTestResult = hitTestResult;
	}

	/// <summary>
	/// Returns null when nothing is focused. Each list node carries its own item, so this gives the
	/// clone being edited.
	/// </summary>
	private ISummaryItem GetFocusedItem()
	{
		if (itemsTreeView.FocusedNode != null)
		{
			return GetFocusedNode().GetSummaryItem();
		}
		return null;
	}
	
	private SummaryOperationNode GetFocusedNode()
	{
		return itemsTreeView.FocusedNode as SummaryOperationNode;
	}

	/// <summary>
	/// A node hit uses the node's own levels count; any other hit uses the collection's count.
	/// SetLevelsCount writes to the same place this reads from.
	/// </summary>
	private int GetLevelsCount()
	{
		if (hitTestResult.Node != null)
		{
			return hitTestResult.Node.SummaryLevelsCount;
		}
		return hitTestResult.SummaryCollection.LevelsCount;
	}

	private void SetLevelsCount(int levelsCount)
	{
		if (hitTestResult.Node != null)
		{
			hitTestResult.Node.SummaryLevelsCount = levelsCount;
		}
		else
		{
			hitTestResult.SummaryCollection.LevelsCount = levelsCount;
		}
	}

	protected override void OnLoad(EventArgs a)
	{
		ApplyLocalization();
		// The value must lie in the spinner's range of 1 to 9999 set in InitializeComponent, or
		// NumericUpDown rejects it.
		levelsCountUpDown.Value = GetLevelsCount();
		itemsTreeView.BeginUpdate();
		FlexibleTreeView[] array = new FlexibleTreeView[2] { itemsTreeView, operationsTreeView };
		foreach (FlexibleTreeView flexibleTreeView in array)
		{
			flexibleTreeView.Theme = treeView.Theme;
			flexibleTreeView.ThemeManager = treeView.ThemeManager;
			flexibleTreeView.Options.Appearance.AntiAlias = treeView.Options.Appearance.AntiAlias;
		}
		foreach (SummaryItem item in hitTestResult.GetSummaryItems())
		{
			// A null Column means every item of the storage is listed. Otherwise only that
			// column's items are listed and the rest are left out of originalItems.
			if (hitTestResult.Column == null || item.Column == hitTestResult.Column)
			{
				string text = ((item.DataProvider != null) ? item.DataProvider.OperationName : string.Empty);
				SummaryOperationNode node = CreateOperationNode(item.Operation, text);
				node.CheckState = (item.Visible ? eCheckState.Checked : eCheckState.Unchecked);
				// A clone is edited so the live item stays as it was unless OK is pressed.
				node.SetSummaryItem((SummaryItem)item.Clone());
				node.AttachTo(itemsTreeView);
				originalItems.Add(item);
			}
		}
		// Focuses the first row so the editor has a current item as soon as it opens.
		if (!itemsTreeView.IsEmpty)
		{
			itemsTreeView.Nodes[0].Focus(keepSelection: false);
		}
		itemsTreeView.EndUpdate();
		itemsTreeView.Focus();
	}

	/// <summary>
	/// Builds one entry for each data provider, skipping providers whose Operation is None, that
	/// accepts the item's node control. An item with no node control gets an empty list, which
	/// leaves the drop-down with nothing to choose.
	/// </summary>
	private List<IndexableNode> GetAvailableOperations(ISummaryItem summaryItem)
	{
		ISummaryDataProvider summaryDataProvider = null;
		List<IndexableNode> list = new List<IndexableNode>();
		if (summaryItem.NodeControl != null)
		{
			foreach (ISummaryDataProvider dataProvider in treeView.Summaries.DataProviders)
			{
				if (dataProvider.Operation == eSummaryOperation.None)
				{
					continue;
				}
				summaryDataProvider = dataProvider;
				if (summaryDataProvider.IsNodeControlSupported(summaryItem.NodeControl))
				{
					list.Add(CreateOperationNode(summaryDataProvider.Operation, summaryDataProvider.OperationName));
				}
			}
		}
		return list;
	}

	/// <summary>
	/// The node's Id holds the operation's integer value. FindOperationNode, UpdateControls and
	/// OnOperationChanged match and read operations through it.
	/// </summary>
	private SummaryOperationNode CreateOperationNode(eSummaryOperation operation, string operationName)
	{
		return new SummaryOperationNode(GetOperationText(operationName), (int)operation);
	}

	private string GetOperationText(string operationName)
	{
		return ResourceText.GetText(treeView, eLocalizableResource.SummaryOperationName, operationName);
	}

	private void ApplyLocalization()
	{
		Text = GetText(eLocalizableResource.SummaryEditorFormCaption);
		summaryTypeLabel.Text = GetText(eLocalizableResource.SummaryEditorSummaryType);
		alignmentGroupBox.Text = GetText(eLocalizableResource.SummaryEditorAlignmentGroupCaption);
		summaryAlignmentLabel.Text = GetText(eLocalizableResource.SummaryEditorSummaryAlignment);
		textAlignmentLabel.Text = GetText(eLocalizableResource.SummaryEditorTextAlignment);
		stretchCheckBox.Text = GetText(eLocalizableResource.SummaryEditorStretchSummary);
		wrapCheckBox.Text = GetText(eLocalizableResource.SummaryEditorWrapSummary);
		includeChildrenCheckBox.Text = GetText(eLocalizableResource.SummaryEditorIncludeChildrenNodes);
		levelsCountLabel.Text = GetText(eLocalizableResource.SummaryEditorLevelsCount);
		okButton.Text = GetText(eLocalizableResource.SummaryEditorOkButton);
		cancelButton.Text = GetText(eLocalizableResource.SummaryEditorCancelButton);
	}

	private string GetText(eLocalizableResource resource)
	{
		return ResourceText.GetText(treeView, resource);
	}

	private void OnItemsSelectionChanged(FlexibleTreeView sender, SelectionChangedEventArgs e)
	{
		UpdateControls();
	}

	/// <summary>
	/// Runs after every focus or alignment change. Move up is disabled at index 0. Move down is
	/// disabled on the last row: with 3 rows, index 2 fails 2 &lt; 3 - 1. The combo selection is
	/// cleared first; then the operation list is rebuilt for the focused item's node control, and
	/// the entry whose Id equals the node's Id is selected.
	/// </summary>
	private void UpdateControls()
	{
		bool flag = GetFocusedNode() != null;
		removeButton.Enabled = flag;
		moveUpButton.Enabled = flag && GetFocusedNode().Index > 0;
		moveDownButton.Enabled = flag && GetFocusedNode().Index < itemsTreeView.Root.ChildrenCount - 1;
		summaryTypeLabel.Enabled = flag;
		operationComboBox.Enabled = flag;
		alignmentGroupBox.Enabled = flag;
		stretchCheckBox.Enabled = flag;
		wrapCheckBox.Enabled = flag;
		includeChildrenCheckBox.Enabled = flag;
		operationComboBox.SelectedNode = null;
		if (GetFocusedNode() == null)
		{
			return;
		}
		// The list is rebuilt for every item because the supported operations depend on each
		// item's node control.
		operationsTreeView.Clear();
		operationsTreeView.Root.AddRange(GetAvailableOperations(GetFocusedItem()));
		operationComboBox.SelectedNode = operationComboBox.Treeview.Root.FindChildNodeById<SummaryOperationNode, long>(GetFocusedNode().Id);
		// The buttons for the current alignment get the highlight color, all others the normal
		// control color.
		summaryLeftButton.BackColor = GetButtonColor(GetFocusedItem().Alignment == eHorizontalAlignment.Left);
		summaryRightButton.BackColor = GetButtonColor(GetFocusedItem().Alignment == eHorizontalAlignment.Right);
		textLeftButton.BackColor = GetButtonColor(GetFocusedItem().TextAlignment == StringAlignment.Near);
		textCenterButton.BackColor = GetButtonColor(GetFocusedItem().TextAlignment == StringAlignment.Center);
		textRightButton.BackColor = GetButtonColor(GetFocusedItem().TextAlignment == StringAlignment.Far);
		// Setting Checked raises the CheckedChanged handlers, which write the value just read back
		// to the same item.
		stretchCheckBox.Checked = GetFocusedItem().Stretch;
		wrapCheckBox.Checked = GetFocusedItem().Wrap;
		includeChildrenCheckBox.Checked = GetFocusedItem().IncludeChildrenNodes;
	}

	private static Color GetButtonColor(bool selected)
	{
		if (!selected)
		{
			return SystemColors.Control;
		}
		return SystemColors.Highlight;
	}

	/// <summary>
	/// The new item's operation is Count when a provider offers it, else the first available
	/// operation. With no node control or no providers, it falls back to the default
	/// eSummaryOperation value with empty text.
	/// </summary>
	private void OnAddClick(object sender, EventArgs args)
	{
		IndexableNode indexableNode = null;
		List<IndexableNode> list = null;
		eSummaryOperation? operation = default(eSummaryOperation?);
		string operationName = null;
		ISummaryItem summaryItem = CreateSummaryItem();
        
		if (summaryItem.NodeControl != null)
        {
			list = GetAvailableOperations(summaryItem);
			if (list.Count != 0)
			{
				indexableNode = FindOperationNode(eSummaryOperation.Count, list);
				if (indexableNode == null)
				{
					indexableNode = list[0];
				}
				operation = (eSummaryOperation)indexableNode.Id;
				operationName = indexableNode.Text;
			}
		}
		// The node is focused after attaching so the editor moves to the new item.
		SummaryOperationNode node = CreateOperationNode(operation.GetValueOrDefault(), operationName ?? string.Empty);
		node.CheckState = eCheckState.Checked;
		node.SetSummaryItem(summaryItem);
		node.AttachTo(itemsTreeView);
		itemsTreeView.Focus();
		node.Focus(keepSelection: false);
	}

	/// <summary>
	/// A linear search that returns the first node whose Id equals the operation's value, or null.
	/// </summary>
	private static IndexableNode FindOperationNode(eSummaryOperation operation, List<IndexableNode> nodes)
	{
		IndexableNode indexableNode = null;
		foreach (IndexableNode listItem in nodes)
		{
			indexableNode = listItem;
			if (indexableNode.Id != (int)operation)
			{
				continue;
			}
			IndexableNode indexableNode2 = indexableNode;
			return indexableNode2;
		}
		return null;
	}

	/// <summary>
	/// The item kind follows the hit: a node gives a NodeSummaryItem bound to it, a
	/// NodesSummaryItemsCollection gives a NodesSummaryItem, and anything else a
	/// TreeviewSummaryItem. SummaryCreated is raised with the storage the item belongs to (the
	/// tree's node summaries for a node hit) before the item is listed.
	/// </summary>
	private ISummaryItem CreateSummaryItem()
	{
		ISummaryItem obj = ((hitTestResult.Node != null) ? ((ISummaryItem)new NodeSummaryItem(hitTestResult.Node)) : ((hitTestResult.SummaryCollection is NodesSummaryItemsCollection) ? ((ISummaryItem)new NodesSummaryItem()) : ((ISummaryItem)new TreeviewSummaryItem())));
		obj.Visible = true;
		obj.NodeControl = treeView.GetColumnNodeControl(hitTestResult.Column);
		obj.Column = hitTestResult.Column;
		ISummaryStorage storage;
		if (hitTestResult.Node == null)
		{
			storage = hitTestResult.SummaryCollection;
		}
		else
		{
			storage = treeView.Summaries.Node;
		}
		treeView.RaiseSummaryCreated(obj, storage);
		return obj;
	}

	/// <summary>
	/// Only the list node is dropped; a removed original leaves the collection on OK because it is
	/// not re-added. If focus was lost and rows remain, the first row is focused so the editor
	/// stays bound.
	/// </summary>
	private void OnRemoveClick(object sender, EventArgs args)
	{
		GetFocusedNode().Detach();
		itemsTreeView.Focus();
		if (itemsTreeView.FocusedNode == null && !itemsTreeView.IsEmpty)
		{
			itemsTreeView.Nodes[0].Focus(keepSelection: false);
		}
	}

	/// <summary>
	/// UpdateControls is called again because the new index changes which move buttons are enabled.
	/// </summary>
	private void OnMoveUpClick(object sender, EventArgs args)
	{
		GetFocusedNode().MoveUp();
		UpdateControls();
	}

	private void OnMoveDownClick(object sender, EventArgs args)
	{
		GetFocusedNode().MoveDown();
		UpdateControls();
	}

	/// <summary>
	/// Copies the chosen operation into the item, and into the node's Id and Text, so the row shows
	/// the new operation and UpdateControls can find it again.
	/// </summary>
	private void OnOperationChanged(object sender, EventArgs args)
	{
		IndexableNode indexableNode = (IndexableNode)(object)operationComboBox.SelectedNode;
		GetFocusedItem().Operation = (eSummaryOperation)indexableNode.Id;
		GetFocusedNode().Id = indexableNode.Id;
		GetFocusedNode().Text = indexableNode.Text;
	}

	/// <summary>
	/// UpdateControls repaints the alignment buttons to mark the new choice.
	/// </summary>
	private void OnSummaryLeftClick(object sender, EventArgs args)
	{
		GetFocusedItem().Alignment = eHorizontalAlignment.Left;
		UpdateControls();
	}

	private void OnSummaryRightClick(object sender, EventArgs args)
	{
		GetFocusedItem().Alignment = eHorizontalAlignment.Right;
		UpdateControls();
	}

	private void OnTextLeftClick(object sender, EventArgs args)
	{
		GetFocusedItem().TextAlignment = StringAlignment.Near;
		UpdateControls();
	}

	private void OnTextCenterClick(object sender, EventArgs args)
	{
		GetFocusedItem().TextAlignment = StringAlignment.Center;
		UpdateControls();
	}

	private void OnTextRightClick(object sender, EventArgs args)
	{
		GetFocusedItem().TextAlignment = StringAlignment.Far;
		UpdateControls();
	}

	private void OnStretchChanged(object sender, EventArgs args)
	{
		GetFocusedItem().Stretch = stretchCheckBox.Checked;
	}

	private void OnWrapChanged(object sender, EventArgs args)
	{
		GetFocusedItem().Wrap = wrapCheckBox.Checked;
	}

	private void OnIncludeChildrenChanged(object sender, EventArgs args)
	{
		GetFocusedItem().IncludeChildrenNodes = includeChildrenCheckBox.Checked;
	}

	/// <summary>
	/// Originals are removed by reference, then the list's items are appended in list order, all
	/// within one BeginUpdate/EndUpdate pair. For example, editing column 1 of [A(c1), B(c2),
	/// C(c1)] leaves [B], then appends the edited clones to give [B, A', C'].
	/// </summary>
	private void OnOkClick(object sender, EventArgs args)
	{
		treeView.BeginUpdate();
		SetLevelsCount((int)levelsCountUpDown.Value);
		foreach (ISummaryItem item in originalItems)
		{
			hitTestResult.GetSummaryItems().Remove(item);
		}
		foreach (SummaryOperationNode node in itemsTreeView.Nodes)
		{
			hitTestResult.GetSummaryItems().Add(node.GetSummaryItem());
		}
		treeView.EndUpdate();
	}

	/// <summary>
	/// KeyPreview is on, so the form sees keys before its controls. Enter applies the edits like OK
	/// and closes the form; Escape closes it without applying.
	/// </summary>
	private void OnFormKeyDown(object sender, KeyEventArgs e)
	{
		switch (e.KeyCode)
		{
		case Keys.Return:
			OnOkClick(null, null);
			Close();
			break;
		case Keys.Escape:
			Close();
			break;
		}
	}

	/// <summary>
	/// Refusing drops inside a node keeps the list flat, so dragging can only reorder rows.
	/// </summary>
	private void OnItemsDragOver(object sender, DragEventArgs e)
	{
		if (((FlexibleTreeView)sender).DragDropState.Position == eDropPosition.Inside)
		{
			e.Effect = DragDropEffects.None;
		}
	}

	/// <summary>
	/// Relies on the node's Tag holding its summary item. A row's check box becomes the item's
	/// Visible flag, which OnLoad filled from Visible.
	/// </summary>
	private void OnItemCheckStateChanged(FlexibleTreeView sender, Node node)
	{
		ISummaryItem summaryItem = (ISummaryItem)node.Tag;
		summaryItem.Visible = node.Checked;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the layout and wires every handler. operationsTreeView serves as the operation
	/// combo's drop-down list, and the levels spinner accepts values from 1 to 9999.
	/// </summary>
	private void InitializeComponent()
	{
		itemsTreeView = new FlexibleTreeView();
		itemCheckBox = new NodeCheckBox();
		itemTextBox = new NodeTextBox();
		okButton = new Button();
		cancelButton = new Button();
		levelsCountLabel = new Label();
		levelsCountUpDown = new NumericUpDown();
		summaryTypeLabel = new Label();
		wrapCheckBox = new CheckBox();
		addButton = new FlatButton();
		moveDownButton = new FlatButton();
		moveUpButton = new FlatButton();
		operationsTreeView = new FlexibleTreeView();
		operationTextBox = new NodeTextBox();
		operationComboBox = new TreeComboBox();
		stretchCheckBox = new CheckBox();
		summaryAlignmentLabel = new Label();
		alignmentGroupBox = new GroupBox();
		textAlignmentLabel = new Label();
		textCenterButton = new FlatButton();
		textRightButton = new FlatButton();
		summaryRightButton = new FlatButton();
		textLeftButton = new FlatButton();
		summaryLeftButton = new FlatButton();
		includeChildrenCheckBox = new CheckBox();
		separatorPanel = new Panel();
		removeButton = new FlatButton();
		((ISupportInitialize)levelsCountUpDown).BeginInit();
		alignmentGroupBox.SuspendLayout();
		SuspendLayout();
		itemsTreeView.DragDropOptions.AllowDrag = true;
		itemsTreeView.DragDropOptions.AllowDrop = true;
		itemsTreeView.Location = new Point(56, 12);
		itemsTreeView.Margin = new Padding(4, 4, 4, 4);
		itemsTreeView.Name = ResourceStrings.GetString(-552943929);
		itemsTreeView.NodeControls.Add(itemCheckBox);
		itemsTreeView.NodeControls.Add(itemTextBox);
		itemsTreeView.Options.Appearance.ShowRootPlusMinus = false;
		itemsTreeView.Options.Selection.AllowEmptySelection = false;
		itemsTreeView.Options.Selection.AllowMultiSelectByMouse = false;
		itemsTreeView.Options.Selection.HighlightMode = eNodeHighlightMode.FullRow;
		itemsTreeView.Size = new Size(255, 260);
		itemsTreeView.TabIndex = 0;
		itemsTreeView.Text = ResourceStrings.GetString(-552948811);
		itemsTreeView.SelectionChanged += new TreeEventHandler<SelectionChangedEventArgs>(OnItemsSelectionChanged);
		itemsTreeView.NodeCheckStateChanged += new TreeEventHandler<Node>(OnItemCheckStateChanged);
		itemsTreeView.DragOver += new DragEventHandler(OnItemsDragOver);
		itemCheckBox.IsBoundToCheckState = false;
		okButton.DialogResult = DialogResult.OK;
		okButton.Location = new Point(463, 300);
		okButton.Margin = new Padding(4, 4, 4, 4);
		okButton.Name = ResourceStrings.GetString(-552953755);
		okButton.Size = new Size(100, 28);
		okButton.TabIndex = 0;
		okButton.Text = ResourceStrings.GetString(-552953745);
		okButton.UseVisualStyleBackColor = true;
		okButton.Click += new EventHandler(OnOkClick);
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Location = new Point(571, 300);
		cancelButton.Margin = new Padding(4, 4, 4, 4);
		cancelButton.Name = ResourceStrings.GetString(-552948176);
		cancelButton.Size = new Size(100, 28);
		cancelButton.TabIndex = 0;
		cancelButton.Text = ResourceStrings.GetString(-552948218);
		cancelButton.UseVisualStyleBackColor = true;
		levelsCountLabel.AutoSize = true;
		levelsCountLabel.Location = new Point(329, 245);
		levelsCountLabel.Margin = new Padding(4, 0, 4, 0);
		levelsCountLabel.Name = ResourceStrings.GetString(-552954056);
		levelsCountLabel.Size = new Size(82, 16);
		levelsCountLabel.TabIndex = 2;
		levelsCountLabel.Text = ResourceStrings.GetString(-552943919);
		levelsCountUpDown.Location = new Point(435, 241);
		levelsCountUpDown.Margin = new Padding(4, 4, 4, 4);
		levelsCountUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
		levelsCountUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
		levelsCountUpDown.Name = ResourceStrings.GetString(-552943828);
		levelsCountUpDown.Size = new Size(76, 22);
		levelsCountUpDown.TabIndex = 3;
		levelsCountUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
		summaryTypeLabel.AutoSize = true;
		summaryTypeLabel.Location = new Point(329, 17);
		summaryTypeLabel.Margin = new Padding(4, 0, 4, 0);
		summaryTypeLabel.Name = ResourceStrings.GetString(-552943815);
		summaryTypeLabel.Size = new Size(39, 16);
		summaryTypeLabel.TabIndex = 2;
		summaryTypeLabel.Text = ResourceStrings.GetString(-552943858);
		wrapCheckBox.AutoSize = true;
		wrapCheckBox.Location = new Point(333, 162);
		wrapCheckBox.Margin = new Padding(4, 4, 4, 4);
		wrapCheckBox.Name = ResourceStrings.GetString(-552943855);
		wrapCheckBox.Size = new Size(139, 20);
		wrapCheckBox.TabIndex = 6;
		wrapCheckBox.Text = ResourceStrings.GetString(-552943770);
		wrapCheckBox.UseVisualStyleBackColor = true;
		wrapCheckBox.CheckedChanged += new EventHandler(OnWrapChanged);
		addButton.BorderColor = Color.FromArgb(127, 127, 127);
		addButton.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
		addButton.ForeColorDisabled = Color.Gray;
		addButton.Image = Resources2.AddIcon();
		addButton.Location = new Point(12, 12);
		addButton.Margin = new Padding(4, 4, 4, 4);
		addButton.Name = ResourceStrings.GetString(-552943745);
		addButton.Size = new Size(35, 32);
		addButton.TabIndex = 0;
		addButton.UseVisualStyleBackColor = true;
		addButton.Click += new EventHandler(OnAddClick);
		moveDownButton.BorderColor = Color.FromArgb(127, 127, 127);
		moveDownButton.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
		moveDownButton.ForeColorDisabled = Color.Gray;
		moveDownButton.Image = Resources2.MoveDownIcon();
		moveDownButton.Location = new Point(12, 113);
		moveDownButton.Margin = new Padding(4, 4, 4, 4);
		moveDownButton.Name = ResourceStrings.GetString(-552948845);
		moveDownButton.Size = new Size(35, 32);
		moveDownButton.TabIndex = 0;
		moveDownButton.UseVisualStyleBackColor = true;
		moveDownButton.Click += new EventHandler(OnMoveDownClick);
		moveUpButton.BorderColor = Color.FromArgb(127, 127, 127);
		moveUpButton.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
		moveUpButton.ForeColorDisabled = Color.Gray;
		moveUpButton.Image = Resources2.MoveUpIcon();
		moveUpButton.Location = new Point(12, 82);
		moveUpButton.Margin = new Padding(4, 4, 4, 4);
		moveUpButton.Name = ResourceStrings.GetString(-552948851);
		moveUpButton.Size = new Size(35, 32);
		moveUpButton.TabIndex = 0;
		moveUpButton.UseVisualStyleBackColor = true;
		moveUpButton.Click += new EventHandler(OnMoveUpClick);
		operationsTreeView.Location = new Point(543, 17);
		operationsTreeView.Margin = new Padding(4, 4, 4, 4);
		operationsTreeView.Name = ResourceStrings.GetString(-552943799);
		operationsTreeView.NodeControls.Add(operationTextBox);
		operationsTreeView.Options.Appearance.ShowRootPlusMinus = false;
		operationsTreeView.Options.Selection.AllowEmptySelection = false;
		operationsTreeView.Options.Selection.AllowMultiSelectByMouse = false;
		operationsTreeView.Options.Selection.HighlightMode = eNodeHighlightMode.FullRow;
		operationsTreeView.Size = new Size(53, 45);
		operationsTreeView.TabIndex = 9;
		operationsTreeView.Text = ResourceStrings.GetString(-552943706);
		operationComboBox.DropDownHeight = 115;
		operationComboBox.FormattingEnabled = true;
		operationComboBox.IntegralHeight = false;
		operationComboBox.Location = new Point(381, 14);
		operationComboBox.Margin = new Padding(4, 4, 4, 4);
		operationComboBox.Name = ResourceStrings.GetString(-552943682);
		operationComboBox.Size = new Size(287, 24);
		operationComboBox.TabIndex = 8;
		operationComboBox.Treeview = operationsTreeView;
		operationComboBox.SelectedValueChanged += new EventHandler(OnOperationChanged);
		stretchCheckBox.AutoSize = true;
		stretchCheckBox.Location = new Point(333, 133);
		stretchCheckBox.Margin = new Padding(4, 4, 4, 4);
		stretchCheckBox.Name = ResourceStrings.GetString(-552943734);
		stretchCheckBox.Size = new Size(70, 20);
		stretchCheckBox.TabIndex = 6;
		stretchCheckBox.Text = ResourceStrings.GetString(-552943647);
		stretchCheckBox.UseVisualStyleBackColor = true;
		stretchCheckBox.CheckedChanged += new EventHandler(OnStretchChanged);
		summaryAlignmentLabel.AutoSize = true;
		summaryAlignmentLabel.Location = new Point(11, 31);
		summaryAlignmentLabel.Margin = new Padding(4, 0, 4, 0);
		summaryAlignmentLabel.Name = ResourceStrings.GetString(-552943625);
		summaryAlignmentLabel.Size = new Size(64, 16);
		summaryAlignmentLabel.TabIndex = 2;
		summaryAlignmentLabel.Text = ResourceStrings.GetString(-552943676);
		alignmentGroupBox.Controls.Add(textAlignmentLabel);
		alignmentGroupBox.Controls.Add(summaryAlignmentLabel);
		alignmentGroupBox.Controls.Add(textCenterButton);
		alignmentGroupBox.Controls.Add(textRightButton);
		alignmentGroupBox.Controls.Add(summaryRightButton);
		alignmentGroupBox.Controls.Add(textLeftButton);
		alignmentGroupBox.Controls.Add(summaryLeftButton);
		alignmentGroupBox.Location = new Point(333, 54);
		alignmentGroupBox.Margin = new Padding(4, 4, 4, 4);
		alignmentGroupBox.Name = ResourceStrings.GetString(-552943670);
		alignmentGroupBox.Padding = new Padding(4, 4, 4, 4);
		alignmentGroupBox.Size = new Size(336, 69);
		alignmentGroupBox.TabIndex = 10;
		alignmentGroupBox.TabStop = false;
		alignmentGroupBox.Text = ResourceStrings.GetString(-552943654);
		textAlignmentLabel.AutoSize = true;
		textAlignmentLabel.Location = new Point(181, 31);
		textAlignmentLabel.Margin = new Padding(4, 0, 4, 0);
		textAlignmentLabel.Name = ResourceStrings.GetString(-552944588);
		textAlignmentLabel.Size = new Size(33, 16);
		textAlignmentLabel.TabIndex = 2;
		textAlignmentLabel.Text = ResourceStrings.GetString(-552950912);
		textCenterButton.BorderColor = Color.FromArgb(127, 127, 127);
		textCenterButton.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
		textCenterButton.ForeColorDisabled = Color.Gray;
		textCenterButton.Image = Resources2.AlignCenterIcon();
		textCenterButton.Location = new Point(261, 25);
		textCenterButton.Margin = new Padding(4, 4, 4, 4);
		textCenterButton.Name = ResourceStrings.GetString(-552944583);
		textCenterButton.Size = new Size(29, 27);
		textCenterButton.TabIndex = 0;
		textCenterButton.UseVisualStyleBackColor = true;
		textCenterButton.Click += new EventHandler(OnTextCenterClick);
		textRightButton.BorderColor = Color.FromArgb(127, 127, 127);
		textRightButton.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
		textRightButton.ForeColorDisabled = Color.Gray;
		textRightButton.Image = Resources2.AlignRightIcon();
		textRightButton.Location = new Point(289, 25);
		textRightButton.Margin = new Padding(4, 4, 4, 4);
		textRightButton.Name = ResourceStrings.GetString(-552944624);
		textRightButton.Size = new Size(29, 27);
		textRightButton.TabIndex = 0;
		textRightButton.UseVisualStyleBackColor = true;
		textRightButton.Click += new EventHandler(OnTextRightClick);
		summaryRightButton.BorderColor = Color.FromArgb(127, 127, 127);
		summaryRightButton.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
		summaryRightButton.ForeColorDisabled = Color.Gray;
		summaryRightButton.Image = Resources2.AlignRightIcon();
		summaryRightButton.Location = new Point(112, 26);
		summaryRightButton.Margin = new Padding(4, 4, 4, 4);
		summaryRightButton.Name = ResourceStrings.GetString(-552944530);
		summaryRightButton.Size = new Size(29, 27);
		summaryRightButton.TabIndex = 0;
		summaryRightButton.UseVisualStyleBackColor = true;
		summaryRightButton.Click += new EventHandler(OnSummaryRightClick);
		textLeftButton.BorderColor = Color.FromArgb(127, 127, 127);
		textLeftButton.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
		textLeftButton.ForeColorDisabled = Color.Gray;
		textLeftButton.Image = Resources2.AlignLeftIcon();
		textLeftButton.Location = new Point(233, 25);
		textLeftButton.Margin = new Padding(4, 4, 4, 4);
		textLeftButton.Name = ResourceStrings.GetString(-552944569);
		textLeftButton.Size = new Size(29, 27);
		textLeftButton.TabIndex = 0;
		textLeftButton.UseVisualStyleBackColor = true;
		textLeftButton.Click += new EventHandler(OnTextLeftClick);
		summaryLeftButton.BorderColor = Color.FromArgb(127, 127, 127);
		summaryLeftButton.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
		summaryLeftButton.ForeColorDisabled = Color.Gray;
		summaryLeftButton.Image = Resources2.AlignLeftIcon();
		summaryLeftButton.Location = new Point(84, 26);
		summaryLeftButton.Margin = new Padding(4, 4, 4, 4);
		summaryLeftButton.Name = ResourceStrings.GetString(-552944548);
		summaryLeftButton.Size = new Size(29, 27);
		summaryLeftButton.TabIndex = 0;
		summaryLeftButton.UseVisualStyleBackColor = true;
		summaryLeftButton.Click += new EventHandler(OnSummaryLeftClick);
		includeChildrenCheckBox.AutoSize = true;
		includeChildrenCheckBox.Location = new Point(333, 192);
		includeChildrenCheckBox.Margin = new Padding(4, 4, 4, 4);
		includeChildrenCheckBox.Name = ResourceStrings.GetString(-552944460);
		includeChildrenCheckBox.Size = new Size(163, 20);
		includeChildrenCheckBox.TabIndex = 6;
		includeChildrenCheckBox.Text = ResourceStrings.GetString(-552944503);
		includeChildrenCheckBox.UseVisualStyleBackColor = true;
		includeChildrenCheckBox.CheckedChanged += new EventHandler(OnIncludeChildrenChanged);
		separatorPanel.BorderStyle = BorderStyle.FixedSingle;
		separatorPanel.Location = new Point(9, 290);
		separatorPanel.Margin = new Padding(4, 4, 4, 4);
		separatorPanel.Name = ResourceStrings.GetString(-552953495);
		separatorPanel.Size = new Size(661, 1);
		separatorPanel.TabIndex = 1;
		removeButton.BorderColor = Color.FromArgb(127, 127, 127);
		removeButton.FlatAppearance.BorderColor = Color.FromArgb(64, 64, 64);
		removeButton.ForeColorDisabled = Color.Gray;
		removeButton.Image = Resources2.DeleteIcon();
		removeButton.Location = new Point(12, 43);
		removeButton.Margin = new Padding(4, 4, 4, 4);
		removeButton.Name = ResourceStrings.GetString(-552944402);
		removeButton.Size = new Size(35, 32);
		removeButton.TabIndex = 0;
		removeButton.UseVisualStyleBackColor = true;
		removeButton.Click += new EventHandler(OnRemoveClick);
		AutoScaleDimensions = new SizeF(8f, 16f);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(680, 336);
		Controls.Add(okButton);
		Controls.Add(removeButton);
		Controls.Add(addButton);
		Controls.Add(cancelButton);
		Controls.Add(alignmentGroupBox);
		Controls.Add(operationsTreeView);
		Controls.Add(moveDownButton);
		Controls.Add(operationComboBox);
		Controls.Add(moveUpButton);
		Controls.Add(stretchCheckBox);
		Controls.Add(includeChildrenCheckBox);
		Controls.Add(wrapCheckBox);
		Controls.Add(levelsCountUpDown);
		Controls.Add(summaryTypeLabel);
		Controls.Add(levelsCountLabel);
		Controls.Add(separatorPanel);
		Controls.Add(itemsTreeView);
		FormBorderStyle = FormBorderStyle.FixedSingle;
		KeyPreview = true;
		Margin = new Padding(4, 4, 4, 4);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = ResourceStrings.GetString(-552944389);
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterScreen;
		KeyDown += new KeyEventHandler(OnFormKeyDown);
		((ISupportInitialize)levelsCountUpDown).EndInit();
		alignmentGroupBox.ResumeLayout(false);
		alignmentGroupBox.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}
}
