using System;
using System.Windows.Forms;
using System.Drawing;
using QuataVik.Native;
using QuataVik.FlexibleTreeView;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.Treeview;
using System.ComponentModel;

namespace QuataVik.Controls.TreeComboBox
{
    /// <summary>
    /// Represents the ComboBox control with supporting the FlexibleTreeView control.
    /// </summary>
    public class TreeComboBox : ComboBox
    {
        /// <summary>
        /// Reflected WM_COMMAND from the Win32 API; WndProc and PreProcessMessage match it together
        /// with DropDownNotification in the low word of WParam.
        /// </summary>
        private const int OCM_COMMAND = 0x2111;
        /// <summary>
        /// CBN_DROPDOWN, the notification sent when the native list is about to open.
        /// </summary>
        private const int DropDownNotification = 7;
        private FlexibleTreeView.FlexibleTreeView treeview;
        private readonly DropDown dropdown;
        private bool customsizesupport;
        private Timer timer;
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeComboBox"/> class.
        /// </summary>
        /// <since>5.0</since>
        public TreeComboBox()
        {
            // The native list is kept one pixel high because the tree popup from ShowDropDown is
            // shown in its place.
            this.DropDownHeight = 1;
            // This is the only place the style is set, because the DropDownStyle override below
            // ignores writes.
            base.DropDownStyle = ComboBoxStyle.DropDownList;
            this.dropdown = new DropDown();
        }
        /// <summary>
        /// Gets or sets the combo box`s drop down treeview.
        /// </summary>
        /// <since>5.0</since>
        [Description("Gets the combo box`s drop down treeview."),
        DefaultValue(null)]
        public FlexibleTreeView.FlexibleTreeView Treeview
        {
            get { return this.treeview; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Treeview");
                // Events are hooked and the tree is hidden only at run time, so the tree stays
                // visible and editable in the designer.
                if (!this.DesignMode)
                {
                    // Unhook the previous tree so it no longer selects into this combo box.
                    if (this.treeview != null)
                    {
                        this.treeview.SelectionChanged -= new TreeEventHandler<SelectionChangedEventArgs>(this.OnSelectionChanged);
                        this.treeview.KeyDown -= new TreeEventHandler<KeyEventArgsEx>(this.OnTreeviewKeyDown);
                    }
                    value.SelectionChanged += new TreeEventHandler<SelectionChangedEventArgs>(this.OnSelectionChanged);
                    value.KeyDown += new TreeEventHandler<KeyEventArgsEx>(this.OnTreeviewKeyDown);
                    value.Hide();
                }
                this.treeview = value;
            }
        }
        /// <summary>
        /// Gets or sets the node at the currently selected node in the list. 
        /// </summary>
        /// <since>5.0</since>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Node SelectedNode
        {
            get { return this.SelectedItem as Node; }
            set
            {
                // A node from another tree, or any node while no tree is set, is ignored; null is
                // accepted and clears the selection.
                if ((this.Treeview == null) || (value != null) && !this.Treeview.IsTreeNode(value))
                    return;
                // Items never holds more than the one selected node, so the text shown is that
                // node.
                this.Items.Clear();
                if (value != null)
                {
                    this.Items.Add(value);
                    value.Focus();
                }
                this.SelectedItem = value;
            }
        }
        /// <summary>
        /// Gets the value indicating whether the control is dropped down.
        /// </summary>
        /// <since>5.0</since>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDroppedDown { get { return this.dropdown.IsDropped(); } }
        /// <summary>
        /// Gets the value indicating the ComboBoxStyle.DropDownList.
        /// </summary>
        /// <since>5.0</since>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new ComboBoxStyle DropDownStyle { get { return base.DropDownStyle; } set { } }
        /// <summary>
        /// Gets or sets a value indicating whether to use the DropDownWidth and DropDownHeight properties to calculate drop down area size.
        /// </summary>
        [Description("Gets or sets a value indicating whether to use the DropDownWidth and DropDownHeight properties or combo box`s width and MaxDropDownItems to calculate drop down area size."),
        DefaultValue(false)]
        public bool TreeviewCustomSize { get { return this.customsizesupport; } set { this.customsizesupport = value; } }
        /// <summary>
        /// Releases the unmanaged resources used by the System.ComponentModel.Component and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"></param>
        /// <since>5.0</since>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.timer != null)
                {
                    this.timer.Dispose();
                    this.timer = null;
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Shows tree drop down for this combobox.
        /// </summary>
        /// <since>5.0</since>
        public void ShowDropDown()
        {
            // Default size uses the combo box width and the height of MaxDropDownItems rows, e.g.
            // 18 px rows * 8 items = 144 px. With TreeviewCustomSize, DropDownWidth and
            // DropDownHeight are used as they stand.
            Size size = new Size();
            if (this.Treeview == null)
                return;
            if (!this.TreeviewCustomSize)
            {
                size.Width = this.Width;
                size.Height = this.Treeview.PreferredNodeHeight * MaxDropDownItems;
            }
            else
            {
                size.Width = this.DropDownWidth;
                size.Height = this.DropDownHeight;
            }
            this.dropdown.Show(this, this.Treeview, size);
            // The timer is created once and reused by later drops. It keeps ticking every 10 ms
            // until OnTimerTick finds the popup open.
            if (this.timer == null)
            {
                this.timer = new Timer();
                this.timer.Interval = 10;
                this.timer.Tick += new EventHandler(this.OnTimerTick);
            }
            this.timer.Enabled = true;
        }
        /// <summary>
        /// Occurs when the tree drop down should get focus.
        /// </summary>
        /// <since>5.0</since>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // Focus moves to the tree only once the popup reports it is dropped, and the timer
            // stops only then.
            if (this.IsDroppedDown)
            {
                bool b = this.Treeview.Focus();
                if (this.Treeview.SelectedNode != null)
                    this.Treeview.SelectedNode.EnsureVisible();
                this.timer.Enabled = false;
            }
            // Closes the one-pixel native list whenever it is open, so only the tree popup stays
            // visible.
            if (this.DroppedDown)
                this.DroppedDown = false;
        }
        /// <summary>
        /// Occurs when the selection in the tree is changed.
        /// </summary>
        /// <since>5.0</since>
        private void OnSelectionChanged(FlexibleTreeView.FlexibleTreeView tv, SelectionChangedEventArgs e)
        {
            // Only mouse selections commit and close. Keyboard moves inside the tree only change
            // the tree, and Enter commits through OnTreeviewKeyDown.
            if (e.ByMouse)
                this.OnTreeNodeSelected(tv.FocusedNode);
        }
        /// <summary>
        /// Occurs when the specified node is selected in the treeview.
        /// </summary>
        /// <since>5.0</since>
        private void OnTreeNodeSelected(Node node)
        {
            // Committing a node also closes the popup and returns focus to the combo box.
            if (node != null)
            {
                this.SelectedNode = node;
                this.CloseDropDown();
            }
        }
        /// <summary>
        /// Occurs when a key is pressed while the area of the tree treeview has focus.
        /// </summary>
        /// <since>5.0</since>
        private void OnTreeviewKeyDown(FlexibleTreeView.FlexibleTreeView tv, KeyEventArgsEx e)
        {
            Keys keycode = e.KeyCode;
            // Only Return and Escape are handled. Escape closes without changing SelectedNode.
            if (keycode != Keys.Return)
            {
                if (keycode != Keys.Escape)
                    return;
                this.CloseDropDown();
            }
            else
            {
                if (tv.FocusedNode == null)
                    return;
                this.OnTreeNodeSelected(tv.FocusedNode);
            }
        }
        /// <summary>
        /// Closes tree drop down for this combobox.
        /// </summary>
        /// <since>5.0</since>
        public void CloseDropDown()
        {
            // Stop a pending tick so it cannot move focus back into the tree after the popup has
            // closed.
            if (this.timer != null)
            {
                if (this.timer.Enabled)
                    this.timer.Enabled = false;
            }
            this.dropdown.Close();
            this.Focus();
        }
        /// <summary>
        /// Pre-processes Windows messages before they are dispatched. 
        /// </summary>
        /// <since>5.0</since>
        public override bool PreProcessMessage(ref Message m)
        {
            // Returning false leaves the drop-down notification unhandled here, so it is
            // dispatched on to WndProc.
            if ((m.Msg == OCM_COMMAND) && m.WParam.Low() == DropDownNotification)
                return false;
            return base.PreProcessMessage(ref m);
        }
        /// <summary>
        /// Implemented WndProc method in order to handle all messages. 
        /// </summary>
        /// <since>5.0</since>
        protected override void WndProc(ref Message m)
        {
            // The native drop-down is never passed to the base class; the tree popup opens
            // instead.
            if ((m.Msg == OCM_COMMAND) && m.WParam.Low() == DropDownNotification)
                this.ShowDropDown();
            else
                base.WndProc(ref m);
        }
        /// <summary>
        /// Overriden OnKeyDown method in order to handle up- and downarrow keys when focus is not on the treeview. 
        /// </summary>
        /// <since>5.0</since>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With no tree or an empty tree, arrow keys reach the base class unchanged. The
            // IsEmpty check is what makes Nodes[0] below reachable.
            if (this.Treeview != null && !this.Treeview.IsEmpty)
            {
                bool shouldFocus = false;
                // Up with no focused node does nothing; Down with no focused node starts at the
                // first root node.
                if (e.KeyCode == Keys.Up)
                {
                    if (this.Treeview.FocusedNode != null && this.Treeview.FocusedNode.PrevExpandedNode != null)
                    {
                        this.Treeview.FocusedNode.PrevExpandedNode.Focus();
                        shouldFocus = true;
                    }
                }
                else if (e.KeyCode == Keys.Down)
                {
                    if (this.Treeview.FocusedNode == null)
                    {
                        this.Treeview.Nodes[0].Focus();
                        shouldFocus = true;
                    }
                    else if (this.Treeview.FocusedNode.NextExpandedNode != null)
                    {
                        this.Treeview.FocusedNode.NextExpandedNode.Focus();
                        shouldFocus = true;
                    }
                }
                // An arrow key commits the new node at once, which also calls CloseDropDown and
                // focuses the combo box.
                if (shouldFocus)
                    this.OnTreeNodeSelected(this.Treeview.FocusedNode);
            }
            // The base handler still runs for every key, including the arrows handled above.
            base.OnKeyDown(e);
        }
    }
}
