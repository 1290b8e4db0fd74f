using System;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents the base arguments of an overridable event
    /// </summary>
    public class OverridableActionEventArgs : EventArgs
    {
        /// <summary>
        /// True to indicate that the standard handling is not needed
        /// </summary>
        public bool Handled;
    }
}
