/*
 * Text drawing options as bits combined with |, e.g. SupportHtml | WrapText = 3; None is the empty
 * set.
 */
using System;

using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Drawing;

namespace QuataVik.FlexibleTreeView.Text
{
	[Flags]
	public enum eTextOptions
	{
		None = 0,
		SupportHtml = 1,
		WrapText = 2,
		MeasureOnly = 4,
		HighlightTag = 8,
		ClipByBounds = 0x10,
		ForceAntiAlias = 0x20,
		SupportHtmlHotLink = 0x40
	}
}
