/*
 * Turns a standard drop-down-list combo box into a picker whose drop-down area is a
 * FlexibleTreeView shown in a PopupHost. WndProc intercepts the reflected CBN_DROPDOWN
 * notification, or OnDropDown is used where user32 is absent. ShowDropDown then sizes and opens
 * the popup and starts a short timer that moves focus into the tree once the popup is up. A node
 * is committed by a mouse selection, by Enter in the tree, or by Up/Down on the closed combo. Each
 * of these goes through SelectNodeAndClose, which makes that node the combo's only item and closes
 * the popup; Escape closes without committing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Events;
using QuataVik.FlexibleTreeView.Events.Treeviews;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Controls.Popup;

namespace QuataVik.FlexibleTreeView.Controls.TreeComboBox
{
    [Description("Combo box standard control that display a treeview control as a dropdown.")]
    public class TreeComboBox :
                 System.Windows.Forms.ComboBox
    {
        #region Fields

        /// <summary>
        /// The reflected form of WM_COMMAND that WinForms routes back to the combo box itself; the
        /// high word of its WParam holds the notification code, which is compared against
        /// CBN_DROPDOWN.
        /// </summary>
        private const int WM_REFLECT_COMMAND = 0x2111;
        private const int CBN_DROPDOWN = 7;

        /// <summary>
        /// The tree shown in the popup; the setter hides it and, outside design mode, attaches this
        /// control's SelectionChanged and KeyDown handlers to it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FlexibleTreeView treeview;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly PopupHost popupHost;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool treeviewCustomSize;

        /// <summary>
        /// Created on the first ShowDropDown and reused after that; it stays null until then, so
        /// Dispose and CloseDropDown check for null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Timer dropDownTimer;

        #endregion

        #region Constructors

        public TreeComboBox()
            : base()
        {
            // Keeps the native list as small as possible, since the tree popup is what the user
            // sees as the drop-down.
            this.DropDownHeight = 1;
            // Set through base because the DropDownStyle property below discards assignments,
            // which fixes the style at DropDownList.
            base.DropDownStyle = ComboBoxStyle.DropDownList;
            this.popupHost = new PopupHost();
        }

        #endregion

        #region Properties

        [Description("Gets or sets the treeview shown in the combobox dropdown.")]
        [DefaultValue(null)]
        public FlexibleTreeView Treeview
        {
            get
            {
                return this.treeview;
            }
            set
            {
                ArgumentChecks.RequireNotNull(value, "Treeview");

                // In the designer the tree is only stored: no handlers are attached and it is not
                // hidden.
                if (!this.DesignMode)
                {
                    // Detaches from the previous tree so a replaced tree no longer commits
                    // selections or closes this combo.
                    if (this.treeview != null)
                    {
                        this.treeview.SelectionChanged -= this.OnTreeviewSelectionChanged;
                        this.treeview.KeyDown -= this.OnTreeviewKeyDown;
                    }

                    value.SelectionChanged += this.OnTreeviewSelectionChanged;
                    value.KeyDown += this.OnTreeviewKeyDown;
                    // The tree is hidden so that it only appears inside the popup.
                    value.Hide();
                }

                this.treeview = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Node SelectedNode
        {
            get
            {
                return this.SelectedItem as Node;
            }
            set
            {
                // Nodes that do not belong to the current tree are silently ignored, as is any
                // assignment made before Treeview is set.
                if (this.Treeview == null
                        || (value != null && !this.Treeview.IsTreeNode(value)))
                    return;

                // The item list holds at most the one selected node, so clearing and re-adding
                // keeps SelectedItem and the displayed text in step with the tree; null leaves the
                // list empty and clears the selection.
                this.Items.Clear();

                if (value != null)
                {
                    this.Items.Add(value);
                    // Moves the tree's focus to the committed node so keyboard navigation and the
                    // next drop-down start from it.
                    value.Focus();
                }

                this.SelectedItem = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDroppedDown
        {
            get
            {
                return this.popupHost.IsDroppedDown();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new ComboBoxStyle DropDownStyle
        {
            get
            {
                return base.DropDownStyle;
            }
            // Assignments are discarded so the style stays DropDownList as set in the constructor.
            set
            {
                //ignored
            }
        }

        [Description("Whether to use the DropDownWidth and DropDownHeight properties or combobox width and MaxDropDownItems to calculate dropdown area size.")]
        [DefaultValue(false)]
        public bool TreeviewCustomSize
        {
            get
            {
                return this.treeviewCustomSize;
            }
            set
            {
                this.treeviewCustomSize = value;
            }
        }

        #endregion

        #region Methods

        protected override void Dispose(bool pDisposing)
        {
            if (pDisposing)
            {
                if (this.dropDownTimer != null)
                {
                    this.dropDownTimer.Dispose();
                    this.dropDownTimer = null;
                }
                this.popupHost.Dispose();
            }

            base.Dispose(pDisposing);
        }

        public new void ShowDropDown()
        {
            var dsdSize = new Size();

            if (this.Treeview == null)
                return;

            // Example: a combo width of 200, PreferredNodeHeight 18 and MaxDropDownItems 8 give a
            // 200 x 144 popup; with TreeviewCustomSize set, DropDownWidth and DropDownHeight are
            // used as they stand.
            if (!this.TreeviewCustomSize)
            {
                dsdSize.Width = this.Width;
                dsdSize.Height = this.Treeview.PreferredNodeHeight * this.MaxDropDownItems;
            }
            else
            {
                dsdSize.Width = this.DropDownWidth;
                dsdSize.Height = this.DropDownHeight;
            }

            this.popupHost.Show(this,
                                this.Treeview,
                                dsdSize);

            // Focusing the tree straight after Show may happen before the popup is up, so a 10 ms
            // timer polls until IsDroppedDown reports true.
            if (this.dropDownTimer == null)
            {
                this.dropDownTimer = new Timer() { Interval = 10 };
                this.dropDownTimer.Tick += this.OnDropDownTimerTick;
            }

            this.dropDownTimer.Enabled = true;
        }

        private void OnDropDownTimerTick(object pSender,
                                         EventArgs pE)
        {
            // Keeps ticking until the popup is open; then it focuses the tree, scrolls the
            // selected node into view and stops the timer.
            if (this.IsDroppedDown)
            {
                this.Treeview.Focus();
                this.Treeview.SelectedNode?.EnsureVisible();
                this.dropDownTimer.Enabled = false;
            }

            // Closes on each tick any native list that opened alongside the popup.
            if (this.DroppedDown)
                this.DroppedDown = false;
        }

        private void OnTreeviewSelectionChanged(FlexibleTreeView pSender,
                                                SelectionChangedEventArgs pE)
        {
            // Only mouse selections commit; moving with the keyboard inside the tree just changes
            // focus until Enter is pressed.
            if (pE.ByMouse)
                this.SelectNodeAndClose(pSender.FocusedNode);
        }

        private void SelectNodeAndClose(Node pNode)
        {
            // A null node is ignored and the popup stays open.
            if (pNode != null)
            {
                this.SelectedNode = pNode;
                this.CloseDropDown();
            }
        }

        private void OnTreeviewKeyDown(FlexibleTreeView pSender,
                                       KeyEventArgsEx pE)
        {
            switch (pE.KeyCode)
            {
                case Keys.Enter:
                    if (pSender.FocusedNode != null)
                    {
                        SelectNodeAndClose(pSender.FocusedNode);
                    }
                    break;

                // Puts the tree's focus back on the committed node, discarding any keyboard
                // movement made in the popup, then closes without changing the selection.
                case Keys.Escape:
                    this.SelectedNode?.Focus();
                    this.CloseDropDown();
                    break;
            }
        }

        public new void CloseDropDown()
        {
            // Stops a pending tick so it cannot pull focus back into the tree after the popup is
            // gone.
            if (this.dropDownTimer != null && this.dropDownTimer.Enabled)
                this.dropDownTimer.Enabled = false;

            this.popupHost.Close();
            // Returns focus to the combo so its OnKeyDown handles the next arrow keys.
            this.Focus();
        }

        public override bool PreProcessMessage(ref Message m)
        {
            // Returning false leaves the reflected drop-down notification unconsumed during
            // preprocessing, so it goes on to WndProc.
            if (m.Msg == WM_REFLECT_COMMAND
                    && MessageHelper.HiWord(m.WParam) == CBN_DROPDOWN)
            {
                return false;
            }

            return base.PreProcessMessage(ref m);
        }

        // Mono sends no CBN_DROPDOWN: there the tree drops down with the combo box's own list, which the timer closes.
        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            if (!MessageHelper.NativeMethods.HasUser32)
                this.ShowDropDown();
        }

        protected override void WndProc(ref Message m)
        {
            // The notification is not passed to base, so the tree popup replaces the native
            // drop-down handling; all other messages go through base normally.
            if (m.Msg == WM_REFLECT_COMMAND
                    && MessageHelper.HiWord(m.WParam) == CBN_DROPDOWN)
            {
                this.ShowDropDown();
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var changedNode = false;

            // Alt+arrow is left to base so it keeps its usual drop-down behaviour, and an empty
            // tree has no node to move to.
            if (this.Treeview != null && !this.Treeview.IsEmpty && !e.Alt)
            {
                if (e.KeyCode == Keys.Up)
                {
                    if (this.Treeview.FocusedNode?.PreviousExpandedNode != null)
                    {
                        this.Treeview.FocusedNode.PreviousExpandedNode.Focus();
                        changedNode = true;
                    }
                }
                else if (e.KeyCode == Keys.Down)
                {
                    // With nothing focused, Down starts at the first root node.
                    if (this.Treeview.FocusedNode == null)
                    {
                        this.Treeview.Nodes[0].Focus();
                        changedNode = true;
                    }
                    else if (this.Treeview.FocusedNode.NextExpandedNode != null)
                    {
                        this.Treeview.FocusedNode.NextExpandedNode.Focus();
                        changedNode = true;
                    }
                }
                
                // Each arrow step commits at once: the new node becomes the selection and
                // CloseDropDown returns focus to the combo.
                if (changedNode)
                    this.SelectNodeAndClose(this.Treeview.FocusedNode);
            }

            // Base still runs for every key, including the arrows handled above.
            base.OnKeyDown(e);
        }

        #endregion
    }
}
