/*
 * Callback types, hidden from the designer's property browser, for a change at a collection index
 * and for clearing a collection.
 */
using System.ComponentModel;

namespace QuataVik.FlexibleTreeView.Collections
{
	[Browsable(false)]
	public delegate void CollectionChange(int index, object value);

	[Browsable(false)]
	public delegate void CollectionClear();
}
