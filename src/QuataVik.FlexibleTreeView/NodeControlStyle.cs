/*
 * Keeps a node control's own font and its text colors keyed by id, and reports each change through
 * the handler passed to the constructor. The color dictionary is created only when a first
 * non-empty color is set. An id that was never set reads back as Color.Empty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace QuataVik.FlexibleTreeView
{
	public class NodeControlStyle : TextContentStyle
	{
		private cd invalidateHandler;

		private Dictionary<uint, Color> colors;
		private Font font;

		internal NodeControlStyle(cd pInvalidate)
		{
			this.invalidateHandler = pInvalidate;
		}

		[DefaultValue(null), Description("Gets or sets the text font.")]
		public Font Font
		{
			get
			{
				return this.font;
			}
			set
			{
				if (this.font != value)
				{
					this.font = value;
					this.RaiseChanged(eNodeControlChangeType.Font);
				}
			}
		}

		public override Color GetColor(uint pColorId)
		{
			// Color.Empty also means "no color set", so an absent dictionary and an absent id give
			// the same answer.
			return this.colors == null || !this.colors.ContainsKey(pColorId) ? Color.Empty : this.colors[pColorId];
		}

		public override void SetColor(uint pColorId, Color pColorValue)
		{
			if (this.colors == null)
			{
				// Setting an empty color before any color exists stores nothing and raises no
				// change, because lookups already yield Empty.
				if (pColorValue.IsEmpty)
				{
					return;
				}
				this.colors = new Dictionary<uint, Color>();
			}

			this.colors[pColorId] = pColorValue;
			this.RaiseChanged(eNodeControlChangeType.Look);
		}

		private void RaiseChanged(eNodeControlChangeType pChangeType)
		{
			if (this.invalidateHandler != null)
			{
				this.invalidateHandler(pChangeType);
			}
		}
	}
}
