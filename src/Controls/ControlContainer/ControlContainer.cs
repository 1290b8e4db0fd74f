/*
 * Hosts one child WinForms control for a tree node and places it over that node's drawn area in
 * the treeview. The Node setter keeps the node's own container list in step. The Control setter
 * adds the child and hooks its size, visibility, focus, click and parent events, including those
 * of nested subcontrols. Most of those events end in NotifyChanged, which calls changedAction
 * unless notifications are suspended. While drawing, KeepControl decides whether the child is
 * shown and RenderControl moves the container into the treeview, sized to the clipped node bounds.
 * Clone builds a copy through CreateInstance and CopyFrom.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.NodeControls;

namespace QuataVik.FlexibleTreeView.Controls.ControlContainer
{
	[ToolboxItem(false)]
	public partial class ControlContainer : Control, ICloneable
	{
		/// <summary>
		/// Owning node; assign it only through Node so the node's container list stays consistent
		/// with this field.
		/// </summary>
		private Node node;
		/// <summary>
		/// Called by NotifyChanged and exposed to callers as evOnUpdate.
		/// </summary>
		internal TreeAction changedAction;

		internal event TreeAction evOnUpdate
		{
			add { changedAction += value; }
			remove { changedAction -= value; }
		}
		private bool smoothUpdate = true;
		private eObjectVisibility visibility = eObjectVisibility.Always;
		internal bool rendered;
		private ObjectVisibilityManager visibilityManager;
		private string name;
		/// <summary>
		/// While above zero, NotifyChanged does nothing; ProposePreferredSize raises it around the
		/// child's own resize.
		/// </summary>
		private int suspendCount;

        /// <summary>
        /// ControlContainer owner
        /// </summary>
        public Node Node
        {
            get { return node; }
            set
            {
                // Assigning the same node again does nothing; otherwise the old node drops this
                // container before the new node adds it.
                if (!Object.ReferenceEquals(node, value))
                {
                    if (node != null) node.RemoveControlContainer(this);
                    node = value;
                    if (node != null) node.AddControlContainer(this);
                }
            }
        }

        /// <summary>
        /// Contained Control
        /// </summary>
		public Control Control
		{
			get 
			{
				// Only the first child counts as the contained control.
				return this.Controls.Count > 0 ? this.Controls[0] : null; 
			}
			set 
			{
                if (Control != value)
                {
                    // Clearing Parent takes the old child out of Controls, which runs
                    // OnControlRemoved and unhooks its handlers before the new child is added.
                    if (Control != null) Control.Parent = null;
                    if (value != null)
                    {
                        this.Controls.Add(value);
                        // Docking and position are reset because RenderControl sets the child's
                        // location itself.
                        value.Dock = DockStyle.None;
                        value.Location = Point.Empty;
                        value.Visible = true;
                        value.Parent = this;
                        // Control now returns the newly added child, so its events, and those of
                        // its subcontrols, are hooked here.
                        RegisterControl(Control, true);
                    }
                    NotifyChanged();
                }
			}
		}

        /// <summary>
        /// Refresh the container right after it has been placed
        /// </summary>
		public bool SmoothUpdate
		{
			get { return smoothUpdate; }
			set { smoothUpdate = value; }
		}

        /// <summary>
        /// Edit control visibility
        /// </summary>
        public eObjectVisibility Visibility
        {
            get
            {
                // An enabled manager overrides the local value, and the setter below ignores
                // writes while it is enabled.
                if (visibilityManager != null && visibilityManager.Enabled)
                {
                    return visibilityManager.Visibility;
                }
                return visibility;
            }
            set
            {
                if (visibility != value && (VisibilityManager == null || !VisibilityManager.Enabled))
                {
                    visibility = value;
                    NotifyChanged();
                }
            }
        }

        public ObjectVisibilityManager VisibilityManager
        {
            get { return visibilityManager; }
            set
            {
                if (!Object.ReferenceEquals(visibilityManager, value))
                {
                    // Unhooks from the old manager before the field changes, since
                    // BindVisibilityManager works on the current field.
                    if (visibilityManager != null) BindVisibilityManager(false);
                    visibilityManager = value;
                    if (visibilityManager != null) BindVisibilityManager(true);
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Control Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        protected override void OnControlRemoved(ControlEventArgs pArgs)
        {
            // Unhooks the removed control and, through recursion, all of its subcontrols.
            RegisterControl(pArgs.Control, false);
        }

        protected override void OnPaint(PaintEventArgs pArgs)
        {
            // With the Opaque style set the system paints no background, so this fill is the whole
            // background.
            using (SolidBrush brush = new SolidBrush(BackColor))
                pArgs.Graphics.FillRectangle(brush, ClientRectangle);
        }

        private void NotifyChanged()
        {
            if (suspendCount == 0 && changedAction != null)
                changedAction();
        }

        private void OnControlChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void OnControlClick(object sender, EventArgs e)
        {
            if (Node != null)
            {
                if (Node.Treeview != null && Node.Treeview.Options.Node.FocusOnControlClick)
                {
                    // An unfocused node is focused; an already focused node is assigned to
                    // FocusedNode again.
                    if (!Node.IsFocused) Node.Focus(false); else Node.Treeview.FocusedNode = Node;
                }
            }
        }

        private void OnControlGotFocus(object sender, EventArgs e)
        {
            if (Node != null && Node.IsAttached)
            {
                // If the node already has focus it is only invalidated so it redraws.
                if (!Node.IsFocused) Node.Focus(false); else Node.Invalidate();
            }
        }

        /// <summary>
        /// Draw control on a proper location in the NodeBounds
        /// </summary>
        internal void RenderControl(Node pNode, DrawContext context)
        {
            if (!KeepControl(pNode, context))
                return;
            // The container covers only the visible part of the node bounds; the child is shifted
            // back by the clipped amount. Example: Bounds.Y = 100 and clip top 120 give size.Y =
            // 120 and child Y = -20, hiding its top 20 pixels above the container's edge.
            Rectangle size = Rectangle.Intersect(context.Bounds, context.GetCurrentClip());
            Control.Location = new Point(context.Bounds.X - size.X, context.Bounds.Y - size.Y);
            if (Parent != context.Treeview)
                Parent = context.Treeview;
            // Shifts left by the tree's horizontal scroll offset.
            size.X -= Node.Treeview.ScrollXShift;

            Bounds = size;
            Visible = true;
            if (SmoothUpdate)
                this.Refresh();
            // Marks that the control was placed during this draw.
            rendered = true;
        }

        internal void ProposePreferredSize(NodeControl pNodeControl, Size pSize)
        {
            if (Control is IAttachableControl attachable)
            {
                // Suspends notifications so size events raised by the attachable control's own
                // resize do not call changedAction.
                suspendCount++;
                attachable.ProposePreferredSize(pNodeControl, pSize);
                suspendCount--;
            }
        }

        /// <summary>
        /// Create new Control container with clonned control
        /// </summary>
        public Object Clone()
        {
            ControlContainer res = CreateInstance();
            res.CopyFrom(this);
            return res;
        }

        /// <summary>
        /// Copy properties from another instance
        /// </summary>
        protected virtual void CopyFrom(ControlContainer pSource)
        {
            // The child is set through the property so its events are hooked; visibility and
            // manager go straight to fields, raising no notification and binding no events, and
            // the manager is shared by reference with the source.
            Control = pSource.CloneControl();
            SmoothUpdate = pSource.SmoothUpdate;
            visibility = pSource.visibility;
            visibilityManager = pSource.visibilityManager;
            name = pSource.name;
        }

        /// <summary>
        /// Create new clone instance
        /// </summary>
        protected virtual ControlContainer CreateInstance()
        {
            // The new instance has no name, node or control; subclasses override this to return
            // their own type.
            return new ControlContainer(null, null, null);
        }

        protected virtual Control CloneControl()
        {
            ICloneable cl = Control as ICloneable;
            // A child that is not ICloneable yields null, so the clone has no contained control.
            return cl != null ? cl.Clone() as Control : null;
        }

		public ControlContainer(string pName, Node pNode, Control pControl)
		{
			// The container itself never takes focus; clicks and focus are routed to the node by
			// the child's handlers.
			this.SetStyle(ControlStyles.Selectable, false);
			SetStyle(ControlStyles.ContainerControl | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque, true);
			this.Name = pName;
			this.Control = pControl;
			// Node is set after Control, so the child's events are already hooked when the node
			// gains this container.
			this.Node = pNode;
        }

        internal void AttachVisibilityManager()
        {
            BindVisibilityManager(true);
        }

        internal void DetachVisibilityManager()
        {
            BindVisibilityManager(false);
        }

        private void BindVisibilityManager(bool pBind)
        {
            // Binding happens only for an attached node; AttachVisibilityManager is the later
            // entry point once that holds.
            if (VisibilityManager != null && Node != null && Node.IsAttached)
            {
                if (pBind) VisibilityManager.VisibilityChanged += Node.Treeview.RefreshVisibility;
                else VisibilityManager.VisibilityChanged -= Node.Treeview.RefreshVisibility;
            }
        }

        /// <summary>
        /// Evaluate control state and visibility
        /// </summary>
        /// <returns>true - control must be drawn</returns>
        internal bool KeepControl(Node pNode, DrawContext context)
        {
            // Drawing must only be asked for the owning node; any other node throws.
            if (!Object.ReferenceEquals(pNode, Node))
                throw new InvalidOperationException();
            if (Control == null) return false;
            // Only an explicit true from IsNodeVisible keeps the control.
            return context.IsNodeVisible(pNode, this.Visibility, false) == true;
        }

        public static Node GetControlNode(Object pControl)
        {
            return GetControlNode<Node>(pControl);
        }

        public static T GetControlNode<T>(Object pControl) where T : Node
        {
            if (pControl == null) throw new ArgumentNullException("pControl");
            Control c1 = pControl as Control;
            // A non-Control argument throws ArgumentNullException, not ArgumentException.
            if (c1 == null) throw new ArgumentNullException("pControl", "Only 'Control' type can be tested");
            ControlContainer c2 = c1.Parent as ControlContainer;
            // Only the immediate parent is checked, so a control nested inside the child yields
            // null.
            if (c2 == null) return default(T);
            // Null when the owning node is not of type T.
            return c2.Node as T;
        }

        /// <summary>
        /// Bind control changed events and start monitoring control changes (size, visibility)
        /// </summary>
        /// <remarks>Overrides must call the method in the base class.</remarks>
        /// <param name="pControl"></param>
        /// <param name="pRegister"></param>
        protected virtual void RegisterControl(Control pControl, bool pRegister)
        {
            // Register and unregister touch the same six events so a removed control keeps no
            // handlers; recursion covers every nested subcontrol.
            if (pRegister)
            {
                pControl.SizeChanged += OnControlChanged;
                pControl.VisibleChanged += OnControlChanged;
                pControl.GotFocus += OnControlGotFocus;
                pControl.LostFocus += OnControlChanged;
                pControl.Click += OnControlClick;
                pControl.ParentChanged += OnControlChanged;
            }
            else
            {
                pControl.SizeChanged -= OnControlChanged;
                pControl.VisibleChanged -= OnControlChanged;
                pControl.GotFocus -= OnControlGotFocus;
                pControl.LostFocus -= OnControlChanged;
                pControl.Click -= OnControlClick;
                pControl.ParentChanged -= OnControlChanged;
            }
            foreach (Control subControl in pControl.Controls)
                this.RegisterControl(subControl, pRegister);
        }

    }
}
