namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents the arguments of the FormatValue event
    /// </summary>
    public class FormatValueEventArgs : NodeControlValueEventArgs
    {
        /// <summary>
        /// The resulting formatted value
        /// </summary>
        public string FormattedValue;
    }
}
