/*
 * Event data with one readonly flag telling whether it is raised before or after its action.
 */
using System;

namespace QuataVik.FlexibleTreeView {

    public class MultiStageEventArgs : EventArgs {
        public readonly bool IsBeforeAction;

        internal MultiStageEventArgs(bool isBeforeAction) {
            this.IsBeforeAction = isBeforeAction;
        }
    }

}
