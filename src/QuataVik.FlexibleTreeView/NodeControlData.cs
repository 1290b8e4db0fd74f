using System.Drawing;

namespace QuataVik.FlexibleTreeView
{
	// Summary:
	//     Represents a data of the node control that have been drawn in the last drawing
	//     cycle.
	public partial struct NodeControlData
	{
		/// <summary>
		/// Fields are readonly, so a value is fixed once built. Empty has a null Control and zero
		/// sizes.
		/// </summary>
		public readonly NodeControl Control;
		public readonly Size ControlSize;
		public readonly Rectangle BodyBounds;
		public readonly Rectangle ContentBounds;

		// Summary:
		//     Gets a NodeControlData.Empty value. This field is read-only.
		public static readonly NodeControlData Empty = new NodeControlData(null, Size.Empty, Rectangle.Empty);
	}
}
