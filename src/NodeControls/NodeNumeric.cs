/*
 * Shows a decimal value in a node cell and edits it through the tree's shared numeric editor. A
 * non-null StaticValue replaces the node's field wherever values are read through GetValueCore.
 * Display formatting first offers the value to the FormatValue hook, then uses a pattern built
 * from DecimalPlaces, and otherwise falls back to the decimal's plain ToString. The editor is
 * configured in InitializeEditor with the limits, step and precision, and subscribed to
 * ContentChanged so its width follows its text; OnEditorHidden removes that subscription again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using QuataVik.FlexibleTreeView.Nodes;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Enums;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.Text;

namespace QuataVik.FlexibleTreeView.NodeControls
{
    public class NodeNumeric : TextControl
    {
        public NodeNumeric()
            : base()
        {
            DataFieldName = string.Empty;
        }

        [Category("Appearance"), Description("Gets or sets the number of decimal places to display."), DefaultValue(-1)]
        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set
            {
                if (_decimalPlaces != value)
                {
                    // Values below -1 are clamped to -1. For example, setting -5 stores -1 and
                    // clears the pattern, so display falls back to plain ToString.
                    _decimalPlaces = Math.Max(value, -1);

                    if (_decimalPlaces > -1)
                    {
                        // The pattern is rebuilt from ResourceStrings pieces around the place
                        // count whenever the count changes, so GetValueAsString never builds it
                        // itself.
                        _valueFormatPattern = ResourceStrings.GetString(-552951342) + _decimalPlaces.ToString() + ResourceStrings.GetString(-552950234);
                    }
                    else
                    {
                        _valueFormatPattern = null;
                    }
                }
            }
        }

        [Category("Data"), Description("Gets or sets a static value to display instead of the node's field value."), DefaultValue(null)]
        public decimal? StaticValue
        {
            get { return _staticValue; }
            set
            {
                if (_staticValue != value)
                {
                    _staticValue = value;
                    OnContentChanged();
                }
            }
        }

        protected override object EditorNewValue
        {
            get { return NumericEditor.Value; }
            // The assigned object must be a boxed decimal; unboxing any other type throws
            // InvalidCastException.
            set { NumericEditor.Value = (decimal)value; }
        }

        /// <summary>
        /// Valid only after EditorControl holds the editor returned by CreateEditor, which is cast
        /// to the numeric editor interface here.
        /// </summary>
        private INumericEditorControl NumericEditor { get { return (INumericEditorControl)EditorControl; } }

        private decimal EditorValue { get { return NumericEditor.Value; } }

        [Category("Behavior"), Description("Gets or sets the value used to increment or decrement the editor value when the up or down keys are pressed.")]
        public decimal Increment { get { return _increment; } set { _increment = value; } }

        private bool ShouldSerializeIncrement()
        {
            // Increment, Minimum and Maximum are serialized only when they differ from the field
            // defaults: 1, decimal.MinValue and decimal.MaxValue.
            return (Increment != decimal.One);
        }

        [Category("Behavior"), Description("Gets or sets the minimum allowed value.")]
        public decimal Minimum { get { return _minimum; } set { _minimum = value; } }

        private bool ShouldSerializeMinimum()
        {
            return (Minimum != decimal.MinValue);
        }

        [Category("Behavior"), Description("Gets or sets the maximum allowed value.")]
        public decimal Maximum { get { return _maximum; } set { _maximum = value; } }

        private bool ShouldSerializeMaximum()
        {
            return (Maximum != decimal.MaxValue);
        }

        protected override object GetValueCore(Node node, string fieldName)
        {
            // A set static value wins over the node's field for every field name requested.
            if (StaticValue.HasValue)
            {
                return StaticValue.Value;
            }

            return base.GetValueCore(node, fieldName);
        }

        protected override string GetValueAsString(Node node, DisplayFormat displayFormat, string fieldName)
        {
            var value = base.GetValue<decimal>(node, fieldName);

            bool wasHandled;
            // A handled result from FormatValue is returned as is and skips both the pattern and
            // ToString.
            var result = FormatValue(node, displayFormat, fieldName, value, out wasHandled);

            if (wasHandled)
            {
                return result;
            }

            if (!string.IsNullOrEmpty(_valueFormatPattern))
            {
                // The pattern is applied with string.Format without an explicit culture, so the
                // current culture decides the number format.
                return string.Format(_valueFormatPattern, value);
            }

            return value.ToString();
        }

        public override eCompareResult CompareNodes(Node node1, Node node2)
        {
            return CompareNodes<decimal>(node1, node2);
        }

        protected override object CloneNewValue()
        {
            return EditorValue;
        }

        protected override IEditorControl CreateEditor()
        {
            return Treeview.EditorRepository.NumericEditor;
        }

        protected override void InitializeEditor(Node node, DrawContext context, Font font)
        {
            NumericEditor.Increment = Increment;
            // When DecimalPlaces is -1 (no fixed places) the editor still shows two decimals.
            NumericEditor.DecimalPlaces = (DecimalPlaces > -1) ? DecimalPlaces : 2;
            NumericEditor.Minimum = Minimum;
            NumericEditor.Maximum = Maximum;
            NumericEditor.Value = base.GetValue<decimal>(node);

            // If the editor reports empty text after its value is set, the value's ToString is
            // written into it so the width measurement in UpdateEditor has text to measure.
            if (string.IsNullOrEmpty(NumericEditor.Text))
            {
                NumericEditor.Text = NumericEditor.Value.ToString();
            }

            // Each subscription here has to be matched by OnEditorHidden; otherwise repeated edits
            // would stack handlers on the shared editor.
            NumericEditor.ContentChanged += new EventHandler(OnEditorContentChanged);
        }

        private void OnEditorContentChanged(object sender, EventArgs e)
        {
            this.UpdateEditor();
        }

        /// <summary>
        /// The empty body replaces the base key-press handling for this editor.
        /// </summary>
        protected override void OnEditorKeyPress(object sender, KeyPressEventArgs args)
        {
        }

        protected override void OnEditorHidden()
        {
            // A new delegate over the same method and target compares equal, so this removes the
            // handler that InitializeEditor added.
            NumericEditor.ContentChanged -= new EventHandler(this.OnEditorContentChanged);
        }

        protected override void UpdateEditor()
        {
            Size textSize = TextLayoutHelper.MeasureText(NumericEditor.Text, Treeview, EditorControl.Font);
            // The width is the text width plus the gap width plus 3 pixels. For example, text 40
            // wide and a gap of 10 give 53 before the editor's preferred-width adjustment.
            int width = textSize.Width + GetEditorGapWidth(EditorControl.Font) + 3;

            EditorControl.GetPreferredWidth(ref width);

            Rectangle bounds = Treeview.NodeDisplayRectangle;

            // The width is capped at the space from the editor's left edge to the right of the
            // node display area. For example, a width of 200 with the editor at X 180 caps it to
            // 20.
            width = Math.Min(width, bounds.Width - EditorControl.Location.X);

            ValidateEditorWidth(ref width);

            EditorControl.Width = width;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _valueFormatPattern;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _decimalPlaces = -1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _staticValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _increment = decimal.One;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _minimum = decimal.MinValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _maximum = decimal.MaxValue;
    }
}
