/*
 * Serves as the editable counterpart of StaticTextControl, with the same default "Text" binding,
 * StringFormat handling and lazily created Style. It differs in three ways: empty values measure
 * as Size.Empty, sorting uses a culture-aware string comparison, and ContentAlign is serialized
 * only when it differs from MiddleLeft.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Text;

namespace QuataVik.FlexibleTreeView.NodeControls
{
	public abstract class TextControl : EditableControl
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly StringFormat _textFormat;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private NodeControlStyle _style;

		protected TextControl()
		{
			DataFieldName = "Text";
			// NoWrap and NoClip keep the text single-line and unclipped; EllipsisCharacter matches
			// the default checked in ShouldSerializeTrimming.
			_textFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip)
			{
				LineAlignment = StringAlignment.Near,
				Trimming = StringTrimming.EllipsisCharacter
			};
		}

		protected StringFormat TextFormat => _textFormat;

		[Category("Appearance")]
		[Description("Gets or sets the text trimming mode.")]
		public eStringTrimming Trimming
		{
			// The casts rely on eStringTrimming and StringTrimming sharing the same numeric
			// values.
			get { return (eStringTrimming)TextFormat.Trimming; }
			set
			{
				if (Trimming != value)
				{
					TextFormat.Trimming = (StringTrimming)value;
					OnControlChanged(eNodeControlChangeType.Style);
				}
			}
		}

		private bool ShouldSerializeTrimming()
		{
			return (Trimming != eStringTrimming.EllipsisCharacter);
		}

		[Category("Appearance")]
		[Description("Gets or sets the text style.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NodeControlStyle Style
		{
			// Created on first read with OnControlChanged passed in, so a Style created here needs
			// no explicit assignment.
			get { return _style ?? (_style = new NodeControlStyle(OnControlChanged)); }
			set
			{
				if (_style != value)
				{
					_style = value;
					OnControlChanged(eNodeControlChangeType.Style);
				}
			}
		}

		public override ContentAlignment ContentAlign
		{
			get { return base.ContentAlign; }
			set
			{
				// Only the horizontal part reaches the format; LineAlignment stays Near whatever
				// vertical alignment is chosen.
				TextFormat.Alignment = TextHelper.ToHorzStringAlignment(value);
				base.ContentAlign = value;
			}
		}

		private bool ShouldSerializeContentAlign()
		{
			// MiddleLeft is treated as the designer default and is left out of serialization.
			return (ContentAlign != ContentAlignment.MiddleLeft);
		}

		protected override bool ShouldSerializeDataFieldName()
		{
			return (DataFieldName != "Text");
		}

		protected override Size MeasureSize(Node node, DrawContext context)
		{
			string value = GetValueAsString(node);
			// A null or empty value takes no space and skips font lookup and measuring.
			if (string.IsNullOrEmpty(value))
				return Size.Empty;

			Font font = GetFont(node, context);
			return TextLayoutHelper.MeasureText(value, context, font);
		}

		/// <exclude/>
		protected internal override void Draw(Node node, DrawContext context)
		{
			// A zero-width or zero-height cell has nothing to draw into, so drawing is skipped.
			if ((context.Bounds.Width == 0) || (context.Bounds.Height == 0))
				return;

			Font font = GetFont(node, context, true);
			TextLayoutHelper.DrawText(this.GetValueAsString(node), context, font, GetTextColor(node, context), TextFormat, eTextOptions.None);
		}

		/// <exclude/>
		public override Enums.eCompareResult CompareNodes(Node node1, Node node2)
		{
			// The same node instance is Equal without reading values; otherwise strings are
			// compared case-sensitively under the current UI culture and the integer result is
			// cast to eCompareResult, so "apple" against "Banana" yields a negative value.
			return ((node1 == node2) ? Enums.eCompareResult.Equal : (Enums.eCompareResult)string.Compare(GetValueAsString(node1), GetValueAsString(node2),
				false, System.Globalization.CultureInfo.CurrentUICulture));
		}

		protected internal override string GetTooltipText(Node node, DrawContext drawContext)
		{
			return GetValueAsString(node);
		}

		protected override NodeControlStyle GetStyle()
		{
			// Returns the field without creating it, so this is null until Style is read or
			// assigned.
			return _style;
		}
	}
}
