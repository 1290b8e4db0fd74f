/*
 * Border sides as bits; All is 0xf, i.e. Left | Top | Right | Bottom = 1 + 2 + 4 + 8.
 */
using System;

namespace QuataVik.FlexibleTreeView.Enums
{
	[Flags]
	public enum eBorder
	{
		None = 0,
		All = 0xf,
		Left = 1,
		Top = 2,
		Right = 4,
		Bottom = 8
	}
}
