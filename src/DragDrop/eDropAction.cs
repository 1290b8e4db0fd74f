/*
 * What a drop does: notify only, or move, copy, or either automatically.
 */
namespace QuataVik.FlexibleTreeView.DragDrop
{
	public enum eDropAction
	{
		Notify = 0,
		AutoMove = 1,
		AutoCopy = 2,
		AutoMoveOrCopy = 3
	}
}
