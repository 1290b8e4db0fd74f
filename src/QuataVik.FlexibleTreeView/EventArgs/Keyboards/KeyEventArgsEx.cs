/*
 * Adds a before-or-after-action flag to WinForms key data; the internal setter lets the caller
 * change that flag on an existing instance.
 */
using System.Windows.Forms;

namespace QuataVik.FlexibleTreeView {

    public class KeyEventArgsEx : KeyEventArgs {
        private bool p_IsBeforeAction;

        /// <summary>
        /// Only KeyData is copied from e, so its Handled and SuppressKeyPress values start out
        /// false here.
        /// </summary>
        internal KeyEventArgsEx(KeyEventArgs e, bool p_IsBeforeAction) : base(e.KeyData) {
            this.p_IsBeforeAction = p_IsBeforeAction;
        }

        public bool IsBeforeAction {
            get { return p_IsBeforeAction; }
        }

        internal void PrivateSetIsBeforeAction(bool value) { p_IsBeforeAction = value; }
    }

}
