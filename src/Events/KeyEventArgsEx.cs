/*
 * Key event data that also records whether it was raised before or after the related action.
 */
#region Using directives

using System.Diagnostics;
using System.Windows.Forms;

#endregion

namespace QuataVik.FlexibleTreeView.Events
{
    public class KeyEventArgsEx : KeyEventArgs
    {
		#region Constructors

		/// <summary>
		/// Only e.KeyData is copied into the new base instance, so Handled or SuppressKeyPress set
		/// on this object are not written back to e.
		/// </summary>
		internal KeyEventArgsEx(KeyEventArgs e, bool isBeforeAction) : base (e.KeyData)
			=> SetBeforeAction (isBeforeAction);

		#endregion
		#region Fields

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private bool _IsBeforeAction;
		#endregion
		#region Properties

		public bool IsBeforeAction => _IsBeforeAction;

        #endregion
        #region Methods

        /// <summary>
        /// Internal, so library code can switch the stage after construction while outside handlers
        /// can only read IsBeforeAction.
        /// </summary>
        internal void SetBeforeAction (bool isBeforeAction)
            => _IsBeforeAction = isBeforeAction;

        #endregion
    }
}
