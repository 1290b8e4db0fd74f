/*
 * Holds the tree view's tooltip options as designer-editable properties. Enabled and NodeFieldName
 * start at false and null, matching their DefaultValue attributes. Position and SourceOrder have
 * no such attribute and instead use the ShouldSerialize methods the WinForms designer calls, so a
 * value is written to generated code only when it differs from Standard or NodeControlThenNode.
 */
using System.ComponentModel;

namespace QuataVik.FlexibleTreeView.Components.Tooltips
{
    public class TooltipSettings
    {
        public TooltipSettings()
        {
            // Sets the starting order to the same value that ShouldSerializeSourceOrder treats as
            // the default, so a fresh instance serializes nothing.
            SourceOrder = eTooltipSourceOrder.NodeControlThenNode;
        }

        [Description("Gets or sets a value indicating whether to show tooltips.")]
        [DefaultValue(false)]
        public bool Enabled { get; set; }

        [Description("Gets or sets the node class field name where a tooltip text will be retrieved from.")]
        [DefaultValue(null)]
        public string NodeFieldName { get; set; }

        [Description("Gets or sets the tooltip position.")]
        public eTooltipPosition Position { get; set; }

        private bool ShouldSerializePosition()
        {
            return Position != eTooltipPosition.Standard;
        }

        [Description("Gets or sets the order of retrieving a tooltip text when many objects are under the mouse cursor.")]
        public eTooltipSourceOrder SourceOrder { get; set; }

        private bool ShouldSerializeSourceOrder()
        {
            return SourceOrder != eTooltipSourceOrder.NodeControlThenNode;
        }
    }
}
