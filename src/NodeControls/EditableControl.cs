using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.Text;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    /// <summary>Represents a base node control allowing users to edit its value.</summary>
    public abstract class EditableControl : BindableControl
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEditorControl _editControl;
        /// <summary>
        /// True whenever no edit is open. Width setters, EndEdit and ValidateAndApplyChanges check
        /// it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool editEnded = true;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _minEditorWidth = 20;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _maxEditorWidth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Node _editNode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object _oldValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _editable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private eEditStartMode _editStartMode = eEditStartMode.ClickOnSelected;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Keys _editHotKey;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _applyChangesOnLostFocus;

        /// <summary>Initializes a new instance of the editable node control.</summary>
        protected EditableControl()
        {
        }

        /// <summary>Gets or sets the minimum width of the editor control in NodeView mode. This property has no effect when the node control is used in the ColumnView mode.</summary>
        [DefaultValue(20)]
        [Category("Edit")]
        public int MinEditorWidth
        {
            get { return _minEditorWidth; }
            // A change made during an edit resizes the open editor at once.
            set { if (_minEditorWidth != value) { _minEditorWidth = value; if (!editEnded) UpdateEditor(); } }
        }

        /// <summary>Gets or sets the maximum width of the editor control in NodeView mode. If the value is 0, the editor width is not limited. This property has no effect when the node control is used in the ColumnView mode.</summary>
        [DefaultValue(0)]
        [Category("Edit")]
        public int MaxEditorWidth
        {
            get { return _maxEditorWidth; }
            set { if (_maxEditorWidth != value) { _maxEditorWidth = value; if (!editEnded) UpdateEditor(); } }
        }

        #region Abstract

        /// <summary>Gets the value of the node before it is modified.</summary>
        protected virtual object EditorOldValue { get { return GetValue(EditNode); } }

        /// <summary>Gets or sets the value currently set in the editor control.</summary>
        protected abstract object EditorNewValue { get; set; }

        /// <summary>Creates a copy of the value currently set in the editor control.</summary>
        /// <returns>A copy of the editor's current value.</returns>
        protected abstract object CloneNewValue();

        #endregion

        #region Functions

        /// <summary>Gets the node currently being edited.</summary>
        protected Node EditNode
        {
            get { return _editNode; }
            set { _editNode = value; }
        }

        /// <summary>Gets the editor control.</summary>
        protected IEditorControl EditorControl { get { return _editControl; } }

        private void SetEditorControl(IEditorControl editorControl)
        { _editControl = editorControl; }

        internal bool HasEditorFocus()
        {
            // No editor means no edit is open, which is reported as not focused.
            return (EditorControl != null) ? EditorControl.Focused : false;
        }
        #endregion

        #region Properties
        /// <summary>Gets or sets a boolean value which determines whether the Value of the node (node's bound property) is editable or not.</summary>
        [DefaultValue(false)]
        [Category("Edit")]
        public bool Editable
        {
            get { return _editable; }
            set
            {
                if (_editable != value)
                {
                    // Turning editing on while SupportHtml is set raises a flags change for that
                    // flag.
                    if (value && HasFlag(EditFlag.SupportHtml))
                        OnFlagsChanged(EditFlag.SupportHtml);
                    _editable = value;
                }
            }
        }

        /// <summary>Gets or sets value editing mode.</summary>
        [Category("Edit")]
        public eEditStartMode EditStartMode
        {
            get { return _editStartMode; }
            set { _editStartMode = value; }
        }
        private bool ShouldSerializeEditStartMode()
        {
            return EditStartMode != eEditStartMode.ClickOnSelected;
        }

        /// <summary>Gets or sets a keyboard shortcut that starts editing the node's value.</summary>
        [Category("Edit")]
        public Keys EditHotKey
        {
            get { return _editHotKey; }
            set { _editHotKey = value; }
        }

        /// <summary>
        /// Keys.None, the default, is not serialized.
        /// </summary>
        private bool ShouldSerializeEditHotKey()
        {
            return EditHotKey != Keys.None;
        }

        /// <summary>Gets or sets whether changes should be applied to the node's value when its editor control loses focus.</summary>
        [DefaultValue(false)]
        [Category("Edit")]
        public bool ApplyChangesOnLostFocus
        {
            get { return _applyChangesOnLostFocus; }
            set { _applyChangesOnLostFocus = value; }
        }
        #endregion

        #region Overridables
        /// <summary>Processes a KeyDown event.</summary>
        protected internal override void KeyDown(KeyEventArgs args)
        {
            // Only the hot key starts an edit, and only when the focused node exists and is
            // enabled. The key is then marked handled.
            if ((args.KeyData == EditHotKey) && (Treeview.FocusedNode != null) && Treeview.FocusedNode.Enabled)
            {
                Treeview.BeginEdit(this);
                args.Handled = true;
            }
        }
        /// <summary>Processes a MouseUp event.</summary>
        protected internal override void MouseUp(MouseActionArgs args)
        {
            // The base MouseUp runs first. The edit is queued rather than started here.
            base.MouseUp(args);
            if (CanStartEdit(args))
            {
                Treeview.QueueBeginEdit(this);
                args.Handled = true;
            }
        }
        /// <summary>Determines whether editing can be started in response to the MouseUp event.</summary>
        /// <param name="args">Arguments of the MouseUp event.</param>
        /// <returns>True if edit should be started; otherwise false.</returns>
        protected virtual bool CanStartEdit(MouseActionArgs args)
        {
            // A click starts editing only on an enabled node that is already selected.
            if (!args.Node.Enabled || !args.Node.IsSelected)
                return false;
            // The suppress flag is consumed here, so exactly one MouseUp is skipped.
            if (Treeview.Values.FindOrDefault<bool>(StateKey.SuppressNextMouseAction))
            {
                Treeview.Values[StateKey.SuppressNextMouseAction] = false;
                return false;
            }
            // This control must be the focused control of a focused node.
            if (Treeview.FocusedNode == null || Treeview.Values.FindOrDefault<NodeControl>(StateKey.FocusedControl) != this)
                return false;
            switch (EditStartMode)
            {
                // ShortcutKey never starts from the mouse. ClickOnSelected also needs the
                // IsMouseOver state, and other modes start on any click that got this far.
                case eEditStartMode.ShortcutKey:
                    return false;
                case eEditStartMode.ClickOnSelected:
                    if (!Treeview.Values.FindOrDefault<bool>(StateKey.IsMouseOver))
                        return false;
                    break;
                default:
                    break;
            }
            return true;
        }
        /// <summary>Applies changes to the node's value after the editor has been closed.</summary>
        protected virtual void ApplyChanges()
        {
            // Goes through SetValue, so the virtual, bound and reflection rules of BindableControl
            // apply.
            SetValue(EditNode, EditorNewValue);
        }
        /// <summary>Applies changes to the node's value after the editor has been closed and raises the NodeValueEdited event.</summary>
        protected void ApplyChangesAndNotify()
        {
            // Read before ApplyChanges writes; otherwise the event would report the new value as
            // the old one.
            object oldValue = EditorOldValue;
            ApplyChanges();
            Treeview.RaiseNodeEdited(this, EditNode, oldValue, EditorNewValue);
        }
        /// <summary>Creates an editor control instance.</summary>
        /// <returns>A new editor control instance.</returns>
        protected abstract IEditorControl CreateEditor();
        /// <summary>Initializes the editor control.</summary>
        protected abstract void InitializeEditor(Node node, DrawContext context, Font font);
        /// <summary>Begins editing a specified node. The editor is initialized and shown. Also the NodeEditing event is raised.</summary>
        /// <param name="node">The node for which the editor should be initialized.</param>
        /// <param name="context">Rendering context being used to draw the node.</param>
        /// <returns>A boolean value indicating whether an edit started.</returns>
        protected internal virtual bool BeginEdit(Node node, DrawContext context)
        {
            // Each refusal returns false quietly: not editable, no node, an unfocused context, or
            // a node that CanEditNode rejects.
            if (!Editable || node == null || !context.IsFocused || !CanEditNode(node))
                return false;
            // Bounds are saved and restored around the NodeEditing event, so a handler that
            // changes context.Bounds does not move the editor.
            Rectangle oldBounds = context.Bounds;
            // A handler can cancel here, before any state has changed.
            if (!Treeview.RaiseNodeEditing(this, node))
                return false;
            context.Bounds = oldBounds;
            editEnded = false;
            EditNode = node;
            Font font = GetFont(node, context);
            // The editor always gets a regular-style copy of the node font, so bold or italic
            // drawing is dropped while editing.
            font = new Font(font, FontStyle.Regular);
            SetEditorControl(CreateEditor());
            InitializeEditor(node, context, font);
            // Kept hidden while parented, hooked and positioned, then shown once at its final
            // place.
            EditorControl.Visible = false;
            EditorControl.Font = font;
            EditorControl.Parent = Treeview;
            // These handlers are removed in EndEdit. Every BeginEdit creates a new editor.
            EditorControl.LostFocus += OnEditorLostFocus;
            EditorControl.KeyDown += OnEditorKeyDown;
            EditorControl.KeyPress += OnEditorKeyPress;
            EditorControl.BeforeShow();
            PositionEditor(context);
            EditorControl.Visible = true;
            EditorControl.Focus();
            Treeview.RaiseNodeEditorShown(node, this, EditorControl);
            OnEditorShown();
            // Snapshot of the starting value, taken after the editor is shown, so
            // ValidateAndApplyChanges can roll back to it.
            _oldValue = CloneNewValue();
            return true;
        }
        internal void PositionEditor(DrawContext context)
        {
            Point newLoc = context.Bounds.Location;
            // Moved one pixel up and left and back by the horizontal scroll. For example, bounds
            // at (100, 40) with a scroll shift of 30 put the editor at (69, 39).
            newLoc.Offset(-1 - Treeview.ScrollXShift, -1);
            // When the adjust event returns true, the computed location is not applied.
            if (!Treeview.RaiseNodeEditorAdjust(EditNode, this, EditorControl, ref newLoc))
                EditorControl.Location = newLoc;
            UpdateEditor();
        }
        /// <summary>Ends edit of the current node. The editor control is hidden. Also the NodeEditFinished event is raised.</summary>
        protected internal virtual void EndEdit(bool applyChanges)
        {
            // A second call, or a call with no editor, does nothing.
            if (!editEnded && EditorControl != null)
            {
                // The flag is set and the handlers detached before changes are applied, so a focus
                // loss during validation or the edited event cannot end this edit again.
                editEnded = true;
                EditorControl.LostFocus -= OnEditorLostFocus;
                EditorControl.KeyDown -= OnEditorKeyDown;
                EditorControl.KeyPress -= OnEditorKeyPress;
                // An invalid value is dropped silently, and the editor still closes.
                if (applyChanges && IsValueValid())
                    ApplyChangesAndNotify();
                EditorControl.Visible = false;
                EditorControl.Parent = null;
                Treeview.RaiseNodeEditorHidden(EditNode, this, EditorControl);
                OnEditorHidden();
                // The reference is dropped only after the hidden event, so handlers still receive
                // the editor.
                SetEditorControl(null);
            }
        }

        /// <summary>Validates a node's value before it is applied.</summary>
        /// <returns>True if the new value is valid; otherwise false.</returns>
        protected virtual bool IsValueValid()
        {
            // The treeview's validate event sees both values, and its answer decides whether
            // changes are applied.
            return Treeview.RaiseNodeEditValidate(this, EditNode, EditorOldValue, EditorNewValue);
        }

        /// <summary>Validates and applies changes to the node's value. The editor remains visible.</summary>
        /// <returns>A boolean value indicating whether changes were applied successfully.</returns>
        protected bool ValidateAndApplyChanges()
        {
            // With no edit open there is nothing to validate.
            if (editEnded)
                return false;
            if (!IsValueValid())
            {
                // An invalid value rolls the editor back to the last accepted snapshot. A valid
                // one becomes the new snapshot, and the node is not written here.
                EditorNewValue = _oldValue;
                return false;
            }
            else
            {
                _oldValue = CloneNewValue();
                return true;
            }
        }

        /// <summary>Determines whether a node can be edited by the current functionality.</summary>
        /// <param name="node">A node to be checked.</param>
        /// <returns>True if the node can be edited; otherwise false.</returns>
        protected virtual bool CanEditNode(Node node)
        {
            return node.Enabled;
        }

        /// <summary>Updates the editor's location and bounds.</summary>
        protected virtual void UpdateEditor()
        {
        }

        /// <summary>Called when the editor control is shown.</summary>
        protected virtual void OnEditorShown()
        {
        }

        /// <summary>Called when the editor control is hidden.</summary>
        protected virtual void OnEditorHidden()
        {
        }
        #endregion
        #region Handlers
        void OnEditorLostFocus(object sender, EventArgs e)
        {
            // Losing focus ends the edit, applying changes only when ApplyChangesOnLostFocus is
            // set.
            Treeview.EndEdit(ApplyChangesOnLostFocus);
        }
        void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Escape cancels without applying. The key press is suppressed, so no KeyPress
                // follows.
                e.SuppressKeyPress = true;
                Treeview.EndEdit(false);
                return;
            }
            OnEditorKeyDown(e);
        }
        /// <summary>Called after getting a KeyDown event from the editor control.</summary>
        protected virtual void OnEditorKeyDown(KeyEventArgs args)
        {
            // Return ends the edit and applies the value, subject to validation.
            if (args.KeyCode == Keys.Return)
                Treeview.EndEdit(true);
        }

        /// <summary>Called after getting a KeyPress event from the editor control. The base implementation suppresses the key if the new value is not valid.</summary>
        protected virtual void OnEditorKeyPress(object sender, KeyPressEventArgs args)
        {
            // a text box is asked about the text the key makes: its selection (a backspace: else the character before the caret) replaced by the key
            TextBoxBase box = sender as TextBoxBase;
            // For example, with text "abc" and the caret at 2 and nothing selected, a backspace
            // gives start 1 and tests "ac", while typing x tests "abxc".
            int start = box == null ? 0 : box.SelectionStart - (args.KeyChar == '\b' && box.SelectionLength == 0 && box.SelectionStart > 0 ? 1 : 0);
            // Other control characters, and editors that are not text boxes, get null and fall
            // back to ValidateAndApplyChanges on the editor's current value.
            string keyText = box == null || char.IsControl(args.KeyChar) && args.KeyChar != '\b' ? null : box.Text.Remove(start, box.SelectionStart + box.SelectionLength - start).Insert(start, args.KeyChar.ToString().Trim('\b'));
            // A rejected value marks the key handled, so the character is never typed.
            if (keyText != null ? !Treeview.RaiseNodeEditValidate(this, EditNode, EditorOldValue, keyText) : !ValidateAndApplyChanges())
                args.Handled = true;
        }
        #endregion
        #region Size
        /// <summary>Validates the editor width according to its boundaries.</summary>
        /// <param name="width">Proposed width of the editor control.</param>
        protected void ValidateEditorWidth(ref int width)
        {
            // Max is applied first, so Min wins when they conflict. For example, Min 20, Max 10
            // and width 50 give 20. A Max of 0 means no limit.
            if (MaxEditorWidth > 0 && width > MaxEditorWidth)
                width = MaxEditorWidth;
            if (width < MinEditorWidth)
                width = MinEditorWidth;
        }
        /// <summary>Calculates width of a gap between node controls.</summary>
        /// <returns>Gap width.</returns>
        protected int GetEditorGapWidth(Font font)
        {
            // The gap is the measured width of a single space in the given font.
            return TextLayoutHelper.MeasureText(" ", Treeview, font).Width;
        }
        #endregion
    }
}
