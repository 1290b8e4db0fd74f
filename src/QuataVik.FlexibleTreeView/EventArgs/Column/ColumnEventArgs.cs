/*
 * Event data holding one tree column in a readonly field set at construction.
 */
using System;

namespace QuataVik.FlexibleTreeView {

    using Column;

    public class ColumnEventArgs : EventArgs {
        public readonly TreeColumn Column;

        internal ColumnEventArgs (TreeColumn p_Column) {
            Column = p_Column;
        }
    }

}
