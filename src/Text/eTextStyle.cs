/*
 * Font style bits with the same values as System.Drawing.FontStyle, so a cast maps them directly.
 */
using QuataVik.FlexibleTreeView.Drawing;
using System;

namespace QuataVik.FlexibleTreeView.Text
{
	[Flags]
	public enum eTextStyle
	{
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8,
		Regular = 0,
	}
}
