/*
 * Supplies the in-place editing machinery for tree nodes. EditableControl runs an edit session.
 * BeginEdit creates an editor through the abstract CreateEditor, parents it to the tree view,
 * hooks its focus and key events and snapshots the value. Each key press then validates the value,
 * either taking a new snapshot or rolling back, and EndEdit detaches the handlers, applies changes
 * if asked and valid, and hides the editor. ComboBoxEditorControl adapts a WinForms ComboBox to
 * the editor interfaces and sizes its drop-down to its items, while EditorRepositoryHolder keeps
 * per-kind editor overrides that fall back to the active theme manager's repository unless the
 * holder is read-only.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using x;

namespace QuataVik.FlexibleTreeView
{
/// <summary>
/// A combo box fixed to DropDownList style, so the user can only pick existing items; its interface
/// members map straight onto the ComboBox base.
/// </summary>
[ToolboxItem(false)]
public class ComboBoxEditorControl : ComboBox, IComboBoxEditorControl, IEditorControl
{
	public event TreeAction<IComboBoxEditorControl> SelectedItemIndexChanged;

	/// <summary>
	/// Hides the base Width so that each resize also recomputes the drop-down width.
	/// </summary>
	public new int Width
	{
		get
		{
			return base.Width;
		}
		set
		{
			base.Width = value;
			UpdateDropDownWidth();
		}
	}

	public override int SelectedIndex
	{
		get
		{
			return base.SelectedIndex;
		}
		// Values outside 0..Items.Count-1, including -1, are ignored, so the current selection
		// stays as it is.
		set
		{
			if (value >= 0 && value < Items.Count)
			{
				base.SelectedIndex = value;
			}
		}
	}

	int IComboBoxEditorControl.MaxDropDownItems
	{
		get
		{
			return MaxDropDownItems;
		}
		set
		{
			MaxDropDownItems = value;
		}
	}

	event EventHandler IEditorControl.LostFocus
	{
		add
		{
			LostFocus += value;
		}
		remove
		{
			LostFocus -= value;
		}
	}

	event KeyEventHandler IEditorControl.KeyDown
	{
		add
		{
			KeyDown += value;
		}
		remove
		{
			KeyDown -= value;
		}
	}

	event KeyPressEventHandler IEditorControl.KeyPress
	{
		add
		{
			KeyPress += value;
		}
		remove
		{
			KeyPress -= value;
		}
	}

	bool IEditorControl.Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			base.Visible = value;
		}
	}

	Control IEditorControl.Parent
	{
		get
		{
			return base.Parent;
		}
		set
		{
			base.Parent = value;
		}
	}

	Point IEditorControl.Location
	{
		get
		{
			return base.Location;
		}
		set
		{
			base.Location = value;
		}
	}

	int IEditorControl.Height
	{
		get
		{
			return base.Height;
		}
		set
		{
			base.Height = value;
		}
	}

	public ComboBoxEditorControl()
	{
		DropDownStyle = ComboBoxStyle.DropDownList;
	}

	/// <summary>
	/// Raises SelectedItemIndexChanged with this control as its argument rather than with
	/// EventArgs.
	/// </summary>
	protected override void OnSelectedIndexChanged(EventArgs e)
	{
		if (this.SelectedItemIndexChanged != null)
		{
			this.SelectedItemIndexChanged(this);
		}
	}

	public void ClearItems()
	{
		Items.Clear();
	}

	public void AddItem(object pObject)
	{
		ComboBox.ObjectCollection items = Items;
		object item = pObject;
		items.Add(item);
	}

	/// <summary>
	/// Adds the drop-down button width to the caller's text width. COMBOBOXINFO needs cbSize set
	/// before the Win32 query, and if the query fails pProposedWidth is left unchanged. Example: a
	/// proposed width of 80 and a button spanning 100 to 117 give 97.
	/// </summary>
	public void GetPreferredWidth(ref int pProposedWidth)
	{
		af.COMBOBOXINFO structure = default(af.COMBOBOXINFO);
		structure.cbSize = Marshal.SizeOf(structure);
		if (ae.GetComboBoxInfo(this.Handle, ref structure))
		{
			pProposedWidth += structure.rcButton.Right - structure.rcButton.Left;
		}
	}

	/// <summary>
	/// The drop-down width is the widest item text, at least the control width and at most half the
	/// primary screen width. Example: items 40 and 90 wide, Width 120 and a 1920 screen give 120,
	/// while an item 1500 wide gives 960. This runs only from the Width setter, so items added
	/// later take effect on the next width change.
	/// </summary>
	private void UpdateDropDownWidth()
	{
		int num = 0;
		IEnumerator enumerator = Items.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				num = Math.Max(num, TextHelper.aml(current.ToString(), this.Font).Width);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		if (num < Width)
		{
			num = Width;
		}
		if (num > Screen.PrimaryScreen.Bounds.Width / 2)
		{
			num = Screen.PrimaryScreen.Bounds.Width / 2;
		}
		DropDownWidth = num;
	}

	bool IEditorControl.Focus()
	{
		return Focus();
	}
}
/// <summary>
/// Base for node controls that edit values in place; subclasses supply the editor and the access to
/// old and new values, and this class owns the session state.
/// </summary>
public abstract class EditableControl : BindableControl
{
	private int mMaxEditorWidth;

	/// <summary>
	/// Copy of the editor value as of the last successful validation, restored into the editor when
	/// a later value is rejected.
	/// </summary>
	private object mLastValidValue;

	private Node mEditNode;

	private IEditorControl mEditorControl;

	private bool mEditable;

	private Keys mEditHotKey;

	private bool mApplyChangesOnLostFocus;

	/// <summary>
	/// True whenever no session is running; BeginEdit clears it and EndEdit sets it, and the width
	/// setters use it so that only a live editor is refreshed.
	/// </summary>
	internal bool mEditEnded = true;

	private int mMinEditorWidth = 20;

	private eEditStartMode mEditStartMode = eEditStartMode.Click;

	protected EditableControl()
	{
	}

	[DefaultValue(20)]
	[Category("Edit")]
	public int MinEditorWidth
	{
		get
		{
			return mMinEditorWidth;
		}
		set
		{
			if (mMinEditorWidth != value)
			{
				mMinEditorWidth = value;
				if (!mEditEnded)
				{
					UpdateEditor();
				}
			}
		}
	}

	[Category("Edit")]
	[DefaultValue(0)]
	public int MaxEditorWidth
	{
		get
		{
			return mMaxEditorWidth;
		}
		set
		{
			if (mMaxEditorWidth != value)
			{
				mMaxEditorWidth = value;
				if (!mEditEnded)
				{
					UpdateEditor();
				}
			}
		}
	}

	protected Node EditNode
	{
		get
		{
			return mEditNode;
		}
		set
		{
			mEditNode = value;
		}
	}

	protected IEditorControl EditorControl => mEditorControl;

	private void SetEditorControl(IEditorControl pEditorControl)
	{
		mEditorControl = pEditorControl;
	}

	internal bool IsEditorFocused()
	{
		if (EditorControl == null)
		{
			return false;
		}
		return EditorControl.Focused;
	}

	[DefaultValue(false)]
	[Category("Edit")]
	public bool Editable
	{
		get
		{
			return mEditable;
		}
		set
		{
			if (mEditable != value)
			{
				// Enabling editing turns SupportHtml off when aaw returns true for it, so the two
				// are not active together.
				if (value && aaw(eNodeControlFeature.SupportHtml))
				{
					DisableFeature(eNodeControlFeature.SupportHtml);
				}
				mEditable = value;
			}
		}
	}

	[Category("Edit")]
	[DefaultValue(eEditStartMode.Click)]
	public eEditStartMode EditStartMode
	{
		get
		{
			return mEditStartMode;
		}
		set
		{
			mEditStartMode = value;
		}
	}

	[DefaultValue(Keys.None)]
	[Category("Edit")]
	public Keys EditHotKey
	{
		get
		{
			return mEditHotKey;
		}
		set
		{
			mEditHotKey = value;
		}
	}

	[DefaultValue(false)]
	[Category("Edit")]
	public bool ApplyChangesOnLostFocus
	{
		get
		{
			return mApplyChangesOnLostFocus;
		}
		set
		{
			mApplyChangesOnLostFocus = value;
		}
	}

	protected internal override void KeyDown(KeyEventArgs pArgs)
	{
		Keys keyCode = pArgs.KeyCode;
		Keys keys = EditHotKey;
		// Starts an edit on the hot key only when a focused node exists and is enabled, and then
		// marks the key handled.
		if (keyCode == keys && base.TreeView.FocusedNode != null && base.TreeView.FocusedNode.Enabled)
		{
			base.TreeView.BeginEdit(this);
			pArgs.Handled = true;
		}
	}

	protected internal override void MouseUp(MouseActionArgs pArgs)
	{
		// Click mode starts editing only when the state storage entry keyed by f.MouseDownControl
		// is this control; base handling still runs afterwards.
		if (EditStartMode == eEditStartMode.Click && base.TreeView.FocusedNode != null && base.TreeView.StateStorage[f.MouseDownControl] == this)
		{
			base.TreeView.pm(this);
			pArgs.Handled = true;
		}
		base.MouseUp(pArgs);
	}

	/// <summary>
	/// Writes the value through the subclass first, then notifies the tree view with the edited
	/// node.
	/// </summary>
	protected void ApplyChangesAndNotify()
	{
		ApplyChanges();
		FlexibleTreeView treeView = base.TreeView;
		EditableControl obj = this;
		treeView.pm(obj, EditNode);
	}

	/// <summary>
	/// Returns true only when a session starts, which needs Editable, a non-null enabled node and a
	/// focused draw context. The tree view call with pHandled can veto the edit before any state
	/// changes. The editor stays hidden while its font, parent, handlers, location and size are
	/// set, is then shown and focused, and its initial value is cloned as the first valid value.
	/// </summary>
	protected internal virtual bool BeginEdit(Node pNode, DrawContext pContext)
	{
		if (Editable && pNode != null && pContext.IsFocused && IsNodeEditable(pNode))
		{
			bool pHandled = false;
			base.TreeView.pm(this, pNode, ref pHandled);
			if (pHandled)
			{
				return false;
			}
			mEditEnded = false;
			EditNode = pNode;
			Font font = GetFont(pNode, pContext);
			// The editor uses a regular-style copy of the node font, so bold or italic node text
			// is edited in plain style.
			font = new Font(font, FontStyle.Regular);
			SetEditorControl(CreateEditor(pNode, pContext, font));
			mEditorControl.Visible = false;
			mEditorControl.Font = font;
			mEditorControl.Parent = base.TreeView;
			mEditorControl.LostFocus += HandleEditorLostFocus;
			mEditorControl.KeyDown += HandleEditorKeyDown;
			mEditorControl.KeyPress += OnEditorKeyPress;
			Point location = pContext.Bounds.Location;
			// Moves the editor one pixel up, and one pixel plus akv() to the left, of the cell
			// bounds.
			location.Offset(-1 - base.TreeView.akv(), -1);
			mEditorControl.Location = location;
			UpdateEditor();
			mEditorControl.Visible = true;
			mEditorControl.Focus();
			base.TreeView.pm(pNode, this, mEditorControl, true);
			OnEditorShown();
			mLastValidValue = CloneNewValue();
			return true;
		}
		return false;
	}

	protected internal virtual void EndEdit(bool pApplyChanges)
	{
		// Does nothing when no session is running or the editor is gone, so repeated calls are
		// harmless.
		if (!mEditEnded && EditorControl != null)
		{
			// The flag is set and the handlers detached before hiding and applying, so a LostFocus
			// raised meanwhile cannot re-enter EndEdit.
			mEditEnded = true;
			mEditorControl.LostFocus -= HandleEditorLostFocus;
			mEditorControl.KeyDown -= HandleEditorKeyDown;
			mEditorControl.KeyPress -= OnEditorKeyPress;
			if (pApplyChanges && IsValueValid())
			{
				ApplyChangesAndNotify();
			}
			mEditorControl.Visible = false;
			base.TreeView.pm(EditNode, this, mEditorControl, false);
			OnEditorHidden();
			// From here on EditorControl is null and IsEditorFocused returns false.
			SetEditorControl(null);
		}
	}

	protected bool IsValueValid()
	{
		bool pCancel = false;
		// The tree view receives the node with its old and new values and can set pCancel to
		// reject the value.
		base.TreeView.pm(this, EditNode, EditorOldValue, EditorNewValue, ref pCancel);
		return !pCancel;
	}

	/// <summary>
	/// Returns false when no session is running or the value is rejected. A rejected value is
	/// rolled back to the last accepted one, and an accepted one becomes the new rollback point.
	/// </summary>
	protected bool ValidateAndApplyChanges()
	{
		if (mEditEnded)
		{
			return false;
		}
		if (!IsValueValid())
		{
			EditorNewValue = mLastValidValue;
			return false;
		}
		mLastValidValue = CloneNewValue();
		return true;
	}

	private bool IsNodeEditable(Node pNode)
	{
		return pNode.Enabled;
	}

	protected abstract object EditorOldValue { get; }

	protected abstract object EditorNewValue { get; set; }

	protected abstract IEditorControl CreateEditor(Node pNode, DrawContext pContext, Font pFont);

	protected abstract void ApplyChanges();

	protected abstract object CloneNewValue();

	protected virtual void UpdateEditor()
	{
	}

	protected virtual void OnEditorShown()
	{
	}

	protected virtual void OnEditorHidden()
	{
	}

	/// <summary>
	/// Losing focus ends the edit through the tree view, applying changes only when
	/// ApplyChangesOnLostFocus is set.
	/// </summary>
	private void HandleEditorLostFocus(object sender, EventArgs e)
	{
		base.TreeView.EndEdit(ApplyChangesOnLostFocus);
	}

	private void HandleEditorKeyDown(object sender, KeyEventArgs e)
	{
		// Escape ends the edit without applying and suppresses the key press; other keys go to
		// OnEditorKeyDown.
		if (e.KeyCode == Keys.Escape)
		{
			e.SuppressKeyPress = true;
			base.TreeView.EndEdit(false);
		}
		else
		{
			OnEditorKeyDown(e);
		}
	}

	protected virtual void OnEditorKeyDown(KeyEventArgs pArgs)
	{
	}

	protected virtual void OnEditorKeyPress(object pSender, KeyPressEventArgs pArgs)
	{
		// Validation runs on every key press in the editor.
		bool flag = ValidateAndApplyChanges();
	}

	/// <summary>
	/// Caps the width at MaxEditorWidth only when that is positive, then raises it to
	/// MinEditorWidth, so the minimum wins if it exceeds the maximum. Example: with Max 200 and Min
	/// 20, 250 becomes 200 and 10 becomes 20; with Max 0, 250 stays.
	/// </summary>
	protected void ValidateEditorWidth(ref int pWidth)
	{
		if (MaxEditorWidth > 0)
		{
			int num = pWidth;
			if (num > MaxEditorWidth)
			{
				pWidth = MaxEditorWidth;
			}
		}
		if (pWidth < MinEditorWidth)
		{
			pWidth = MinEditorWidth;
		}
	}

	protected int GetEditorGapWidth(Font pFont)
	{
		// Measured through the tree view in the given font.
		string pText = "||";
		return TextHelper.MeasureText(pText, base.TreeView, pFont).Width;
	}
}
/// <summary>
/// Stores editor overrides in an array indexed by eEditor value, sized to the number of enum values
/// and created on first set.
/// </summary>
[DefaultMember("Item")]
public sealed class EditorRepositoryHolder
{
	private IEditorControl[] mEditors;

	private bool mReadonly;

	public IComboBoxEditorControl ComboBoxEditor
	{
		get
		{
			return GetEditor(eEditor.ComboBox) as IComboBoxEditorControl;
		}
		set
		{
			SetEditor(eEditor.ComboBox, value);
		}
	}

	public ITextBoxEditorControl TextBoxEditor
	{
		get
		{
			return GetEditor(eEditor.TextBox) as ITextBoxEditorControl;
		}
		set
		{
			SetEditor(eEditor.TextBox, value);
		}
	}

	public INumericEditorControl NumericEditor
	{
		get
		{
			return GetEditor(eEditor.Numeric) as INumericEditorControl;
		}
		set
		{
			SetEditor(eEditor.Numeric, value);
		}
	}

	internal EditorRepositoryHolder(bool pReadonly)
	{
		mReadonly = pReadonly;
	}

	private IEditorControl GetEditor(eEditor pEditor)
	{
		// An override set here wins. Otherwise a writable holder defers to the active theme
		// manager's repository, and a read-only holder returns null.
		if (mEditors != null && mEditors[(int)pEditor] != null)
		{
			return mEditors[(int)pEditor];
		}
		if (!mReadonly)
		{
			return ThemeManager.ActiveManager.EditorRepository.GetEditor(pEditor);
		}
		return null;
	}

	private void SetEditor(eEditor pEditor, IEditorControl pEditorControl)
	{
		if (mReadonly)
		{
			if (pEditorControl == null)
			{
				throw new ArgumentNullException("property is read-only");
			}
		}
		if (mEditors == null)
		{
			mEditors = new IEditorControl[Enum.GetValues(typeof(eEditor)).Length];
		}
		// Setting null clears an override, so GetEditor falls back again.
		mEditors[(int)pEditor] = pEditorControl;
	}
}
}
