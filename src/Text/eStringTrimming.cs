/*
 * Both values equal System.Drawing.StringTrimming's None and EllipsisCharacter, so a cast between
 * the two types maps them.
 */
namespace QuataVik.FlexibleTreeView.Text
{
	public enum eStringTrimming
	{
		None = 0,
		EllipsisCharacter = 3
	}
}
