namespace QuataVik.FlexibleTreeView.NodeControls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Diagnostics;
    using QuataVik.FlexibleTreeView.Text;

    /// <summary>
    /// Holds a node control's own font and color overrides and reports each change through the
    /// callback passed at construction. Colors are keyed by an integer id and created only when a
    /// non-empty color is first set. An unset color reads as Color.Empty, so storing Color.Empty
    /// reads the same as never setting it.
    /// </summary>
    public class NodeControlStyle : TextContentStyle
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly NodeControlChangeAction OnChanged;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<int, Color> colors;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Font _Font;

        internal NodeControlStyle(NodeControlChangeAction onChanged)
        {
            OnChanged = onChanged;
        }

        [Description("Gets or sets the text font.")]
        [DefaultValue(null)]
        public Font Font
        {
            get
            {
                return _Font;
            }
            set
            {
                // Compares by reference; assigning the same font object does not notify.
                if (_Font != value)
                {
                    _Font = value;
                    NotifyStyleChanged(eNodeControlChangeType.Font);
                }
            }
        }
        public override Color GetColor(int colorId)
        {
            Color result;
            // Returns Color.Empty for ids never set, and for all ids until the first non-empty
            // color is stored.
            return colors != null && colors.TryGetValue(colorId, out result) ? result : Color.Empty;
        }
        public override void SetColor(int colorId, Color colorValue)
        {
            if (colors == null)
            {
                // An empty color with no map yet changes nothing and raises no notification.
                if (colorValue.IsEmpty) return;
                colors = new Dictionary<int, Color>();
            }
            // Once the map exists, every call stores the value and notifies, even when the color
            // is unchanged.
            colors[colorId] = colorValue;
            NotifyStyleChanged(eNodeControlChangeType.Look);
        }
        private void NotifyStyleChanged(eNodeControlChangeType changeType)
        {
            if (OnChanged != null) OnChanged(changeType);
        }
        public override void Clear()
        {
            base.Clear();
            // Going through the Font setter notifies only if a font was set before.
            Font = null;
        }
    }
}
