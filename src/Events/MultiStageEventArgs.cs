/*
 * Minimal event data carrying one flag that tells whether it belongs to the stage before or after
 * an action.
 */
#region Using directives

using System;
using System.Diagnostics;

#endregion

namespace QuataVik.FlexibleTreeView.Events
{
    public class MultiStageEventArgs : EventArgs
    {
		#region Constructors

		/// <summary>
		/// Unlike KeyEventArgsEx, the stage is a readonly field and cannot change after
		/// construction.
		/// </summary>
		internal MultiStageEventArgs(bool beforeAction)
			=> _IsBeforeAction = beforeAction;

		#endregion
		#region Fields

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private readonly bool _IsBeforeAction;
		#endregion
		#region Properties

		public bool IsBeforeAction => _IsBeforeAction;

        #endregion
    }
}
