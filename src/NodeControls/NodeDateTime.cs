/*
 * Shows a node's date value as text and edits it with the tree view's date-time editor. The
 * editor's minimum date serves as the "no value" marker: null, DBNull, non-DateTime values and
 * that minimum all collapse to it, and such values display as PlaceholderText. A StaticValue, when
 * set, replaces the node's field value for both display and editing. ShowDate and ShowTime pick
 * the format with one precedence, both, date only, time only, or none; display uses one set of
 * format strings and the editor uses patterns built from the current culture in the constructor.
 * While the editor's drop-down is open, each value change is committed at once; the handler for
 * that is added when editing starts and removed when the editor hides.
 */
namespace QuataVik.FlexibleTreeView.NodeControls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using QuataVik.FlexibleTreeView.Components.Editors;
    using QuataVik.FlexibleTreeView.Drawing;
    using QuataVik.FlexibleTreeView.Enums;
    using QuataVik.FlexibleTreeView.Nodes;
    using QuataVik.FlexibleTreeView.Text;

    public class NodeDateTime : TextControl
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _StaticValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _ShowTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string dateFormat;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string timeFormat;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string dateTimeFormat;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _PlaceholderText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _ShowDate = true;

        public NodeDateTime()
        {
            DataFieldName = string.Empty;
            _PlaceholderText = string.Empty;
            // The culture is read once here, so the editor's patterns keep the culture current at
            // construction.
            DateTimeFormatInfo dateTimeFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
            dateFormat = dateTimeFormatInfo.ShortDatePattern;
            timeFormat = ResourceStrings.Get(-552951460) + dateTimeFormatInfo.TimeSeparator + ResourceStrings.Get(-552951387);
            dateTimeFormat = dateFormat + ResourceStrings.Get(-552951378) + timeFormat;
        }

        [Description("Gets or sets the static content for displaying instead of the node's field value.")]
        [Category("Data")]
        [DefaultValue(null)]
        public DateTime? StaticValue
        {
            get
            {
                return _StaticValue;
            }
            set
            {
                if (_StaticValue != value)
                {
                    _StaticValue = value;
                    OnContentChanged();
                }
            }
        }
        [Description("Gets or sets a value indicating whether to display the date portion in the node control.")]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowDate
        {
            get
            {
                return _ShowDate;
            }
            set
            {
                if (_ShowDate != value)
                {
                    _ShowDate = value;
                    OnContentChanged();
                }
            }
        }
        [Description("Gets or sets a value indicating whether to display the time portion in the node control.")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool ShowTime
        {
            get
            {
                return _ShowTime;
            }
            set
            {
                if (_ShowTime != value)
                {
                    _ShowTime = value;
                    OnContentChanged();
                }
            }
        }
        [Description("Gets or sets a text that is shown when bound value is NULL.")]
        [Category("Appearance")]
        [DefaultValue("")]
        public string PlaceholderText
        {
            get
            {
                return _PlaceholderText;
            }
            set
            {
                if (_PlaceholderText != value)
                {
                    _PlaceholderText = value;
                    OnContentChanged();
                }
            }
        }

        protected override object EditorNewValue
        {
            get
            {
                return DateEditor.Value;
            }
            set
            {
                // The cast expects a DateTime value.
                DateEditor.Value = (DateTime)value;
            }
        }

        private IDateTimeEditorControl DateEditor
        {
            get
            {
                return (IDateTimeEditorControl)EditorControl;
            }
        }

        protected override bool ShouldSerializeDataFieldName()
        {
            return !string.IsNullOrEmpty(DataFieldName);
        }

        /// <summary>
        /// The editor's MinDate stands for "no value"; its result depends on the tree view's editor
        /// repository.
        /// </summary>
        private DateTime GetStub()
        {
            return Treeview.EditorRepository.DateTimeEditor.MinDate;
        }

        private bool IsStub(object value)
        {
            // Anything that is not a DateTime counts as no value, as does a DateTime equal to the
            // editor's MinDate.
            if (value != null && value != DBNull.Value && value is DateTime)
            {
                DateTime time = (DateTime)value;
                return time == GetStub();
            }
            return true;
        }

        protected override object GetValueCore(Node node, string fieldName)
        {
            // StaticValue wins over the node's data, so every node shows the same value.
            if (StaticValue.HasValue)
                return StaticValue.Value;
            object result = base.GetValueCore(node, fieldName);
            if (!IsStub(result))
                return result;
            // Empty or non-date field values are normalized to the stub, so callers always receive
            // a DateTime.
            return GetStub();
        }

        protected override string GetValueAsString(Node node, DisplayFormat displayFormat, string fieldName)
        {
            object value = GetValueCore(node, fieldName);
            // The stub is never formatted; PlaceholderText, by default an empty string, is shown
            // instead.
            if (IsStub(value))
                return PlaceholderText;

            bool handled;
            // FormatValue gets the first chance to produce the text; the built-in format string is
            // used only when it reports unhandled.
            string result = this.FormatValue(node, displayFormat, fieldName, (DateTime)value, out handled);
            if (!handled)
            {
                string formatString = GetFormatString();
                // With both ShowDate and ShowTime off there is no format string, so the
                // placeholder is shown even for a real date.
                result = string.IsNullOrEmpty(formatString) ? PlaceholderText : ((DateTime)value).ToString(formatString);
            }
            return result;
        }

        protected internal override object ConvertSetValue(string propertyName, Type targetType, object value)
        {
            if (value == null) return null;
            Type valueType = value.GetType();
            // A boxed DateTime already fits a DateTime? target, so it is returned without the base
            // conversion.
            if (valueType == typeof(DateTime))
                if (targetType == typeof(DateTime?))
                    return (DateTime)value;
            if (valueType == typeof(DateTime?) && targetType == typeof(DateTime))
                return ((DateTime?)value).Value;
            return base.ConvertSetValue(propertyName, targetType, value);
        }

        private string GetFormatString()
        {
            if (ShowDate && ShowTime) return ResourceStrings.Get(-552959885);
            if (ShowDate) return ResourceStrings.Get(-552951370);
            if (ShowTime) return ResourceStrings.Get(-552951362);
            return string.Empty;
        }
        public override eCompareResult CompareNodes(Node node1, Node node2)
        {
            return CompareNodes<DateTime>(node1, node2);
        }
        protected override object CloneNewValue()
        {
            return DateEditor.Value;
        }
        protected override IEditorControl CreateEditor()
        {
            return Treeview.EditorRepository.DateTimeEditor;
        }
        protected override void InitializeEditor(Node node, DrawContext context, Font font)
        {
            object value = GetValue(node);
            // Empty values open the editor at the stub date.
            if (IsStub(value))
                value = GetStub();

            IDateTimeEditorControl editor = DateEditor;
            DateTime temp = (DateTime)value;
            // Clamps by ticks into the editor's allowed range: a value of 50 ticks with a minimum
            // of 100 and a maximum of 900 opens at 100, and one of 950 opens at 900.
            editor.Value = new DateTime(Math.Min(Math.Max(temp.Ticks, editor.MinDate.Ticks), editor.MaxDate.Ticks));
            // Paired with the removal in OnEditorHidden; without it, value changes in the editor
            // would keep reaching this control after editing ends.
            DateEditor.ValueChanged += OnDropDownValueChanged;

            string format = string.Empty;
            if (ShowDate && ShowTime) format = dateTimeFormat;
            else if (ShowDate) format = dateFormat;
            else if (ShowTime) format = timeFormat;
            // Uses the culture patterns from the constructor, chosen with the same precedence as
            // GetFormatString; with both flags off the format is empty.
            DateEditor.SetFormat(format);
        }
        private void OnDropDownValueChanged(object sender, EventArgs e)
        {
            // Only changes made while the drop-down is open are committed here, validated first
            // and then applied with notification.
            if (DateEditor != null && DateEditor.IsDropDownOpened)
            {
                ValidateAndApplyChanges();
                ApplyChangesAndNotify();
            }
        }
        protected override void OnEditorHidden()
        {
            DateEditor.ValueChanged -= OnDropDownValueChanged;
        }
    }
}
