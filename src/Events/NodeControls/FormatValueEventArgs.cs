namespace QuataVik.FlexibleTreeView.Events.NodeControls
{
	public class FormatValueEventArgs : NodeControlValueEventArgs
	{
		public string FormattedValue;
	}
}
