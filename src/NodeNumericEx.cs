using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace QuataVik.FlexibleTreeView
{
    /// <summary>
    /// Represents a numeric control that extends a <see cref="TextControl"/> using a <see cref="NumericUpDown"/> or similar editor.
    /// </summary>
    public class NodeNumeric : TextControl
    {
        private string mFormatString;
        private int mDecimalPlaces;
        private decimal? mStaticValue;
        private decimal mIncrement;
        private decimal mMinimum;
        private decimal mMaximum;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeNumeric"/> class.
        /// </summary>
        public NodeNumeric()
            : base()
        {
            // A value of -1 means no fixed decimal places. Values then go through FormatValue and
            // the display format.
            mDecimalPlaces = -1;
            mIncrement = 1;
            // -decimal.MaxValue equals decimal.MinValue, so by default the full decimal range is
            // allowed.
            mMinimum = -decimal.MaxValue;
            mMaximum = decimal.MaxValue;
        }

        #region Editors (6)
        //
        // Methods
        //

        /// <summary>
        /// Gets the old value of the editor.
        /// </summary>
        /// <value>The editor old value.</value>
        protected override object EditorOldValue { get { return GetValue(EditNode); } }

        /// <summary>
        /// Gets or sets the new value of the editor.
        /// </summary>
        /// <value>The editor new value.</value>
        protected override object EditorNewValue
        {
            get { return GetNumericEditor().Value; }
            // This is an unboxing cast. The value must be a boxed decimal, or it throws
            // InvalidCastException.
            set { GetNumericEditor().Value = (decimal)value; }
        }

        private INumericEditorControl GetNumericEditor()
        {
            return (INumericEditorControl)EditorControl;
        }

        private decimal GetEditorValue()
        {
            return GetNumericEditor().Value;
        }
        #endregion //Editors

        #region Properties (6)
        //
        // Properties
        //

        /// <summary>
        /// Gets or sets the number of decimal places to display.
        /// </summary>
        /// <value>The number of decimal places.</value>
        [Category("Appearance")]
        [DefaultValue(-1)]
        [Description("Gets or sets the number of decimal places to display.")]
        public int DecimalPlaces
        {
            get { return mDecimalPlaces; }
            set
            {
                if (mDecimalPlaces != value)
                {
                    // Anything below -1 is stored as -1. For example, -5 turns off fixed places
                    // just as -1 does.
                    mDecimalPlaces = Math.Max(value, -1);
                    // The format string is rebuilt only for fixed places. At -1 the old string
                    // remains, but GetValueAsString does not use it then.
                    if (mDecimalPlaces > -1)
                    {
                        mFormatString = StringTable.GetString(-1943154947) + mDecimalPlaces + StringTable.GetString(-1943155063);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the static content for displaying instead of the node`s field value.
        /// </summary>
        /// <value>The static node value.</value>
        [Category("Data")]
        [DefaultValue(null)]
        [Description("Gets or sets the static content for displaying instead of the node`s field value.")]
        public decimal? StaticValue
        {
            get { return mStaticValue; }
            set
            {
                if (mStaticValue != value)
                {
                    mStaticValue = value;
                    OnControlChanged(eNodeControlChangeType.Content);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value to increment or decrement the editor value when the up or down keys has been pressed.
        /// </summary>
        /// <value>The increment value.</value>
        [Category("Behavior")]
        [Description("Gets or sets the value to increment or decrement the editor value when the up or down keys has been pressed.")]
        public decimal Increment
        {
            get { return mIncrement; }
            set { mIncrement = value; }
        }
        /// <summary>
        /// Determines whether the <see cref="Increment"/> property should be serialized.
        /// </summary>
        private bool ShouldSerializeIncrement()
        {
            return Increment != 1;
        }

        /// <summary>
        /// Gets or sets the minimum allowed value.
        /// </summary>
        /// <value>The minimum value.</value>
        [Category("Behavior")]
        [Description("Gets or sets the minimum allowed value.")]
        public decimal Minimum
        {
            get { return mMinimum; }
            set { mMinimum = value; }
        }
        /// <summary>
        /// Determines whether the <see cref="Minimum"/> property should be serialized.
        /// </summary>
        private bool ShouldSerializeMinimum()
        {
            return Minimum != -decimal.MaxValue;
        }

        /// <summary>
        /// Gets or sets the maximum allowed value.
        /// </summary>
        /// <value>The maximum value.</value>
        [Category("Behavior")]
        [Description("Gets or sets the maximum allowed value.")]
        public decimal Maximum
        {
            get { return mMaximum; }
            set { mMaximum = value; }
        }
        /// <summary>
        /// Determines whether the <see cref="Maximum"/> property should be serialized.
        /// </summary>
        private bool ShouldSerializeMaximum()
        {
            return Maximum != decimal.MaxValue;
        }
        #endregion //Properties

        #region PropertySettings (2)
        //
        // Methods
        //

        /// <summary>
        /// Gets the internal value (the dependency property) for the <paramref name="pNode">node.</paramref> - a data source field
        /// or in case of calculated node - a value or an expression.
        /// </summary>
        /// <param name="pNode">The given node.</param>
        /// <param name="pFieldName">The name of the data source field.</param>
        /// <returns>
        /// The internal value.
        /// </returns>
        protected override object GetValueCore(Node pNode, string pFieldName)
        {
            //Try to get static value
            if (StaticValue.HasValue)
            {
                // A static value replaces the field value for every node, whatever pFieldName is.
                return StaticValue.Value;
            }
            return base.GetValueCore(pNode, pFieldName);
        }

        /// <summary>
        /// Gets the node value (using the specified display format provider) as the string value.
        /// </summary>
        /// <param name="pNode">The given node.</param>
        /// <param name="pDisplayFormat">The display format provider.</param>
        /// <param name="pFieldName">The name of the data source field or calculated node (The DataFieldName property).</param>
        /// <returns>
        /// Node value as a string.
        /// </returns>
        protected override string GetValueAsString(Node pNode, DisplayFormat pDisplayFormat, string pFieldName)
        {
            decimal ltDec = this.GetValue<decimal>(pNode, pFieldName);

            // When DecimalPlaces is fixed, the cached format string takes over and the display
            // format passed in is ignored.
            if (DecimalPlaces > -1)
            {
                return string.Format(mFormatString, ltDec);
            }

            return this.FormatValue<decimal>(pNode, pDisplayFormat, pFieldName, ltDec);
        }

        /// <summary>
        /// Sets the node value to the specified field as the string value.
        /// </summary>
        /// <param name="pNode">The given node.</param>
        /// <param name="pFieldName">The name of the data source field to store the value.</param>
        /// <param name="pValue">The value.</param>
        protected override void SetValue(Node pNode, string pFieldName, object pValue)
        {
            decimal ltNum = ValueConverter.ConvertTo<decimal>(pValue);

            if (DecimalPlaces > -1)
            {
                // The number is formatted with the same pattern the display uses and then
                // converted back, so the stored value is what the pattern yields for
                // DecimalPlaces.
                string ltSetValue = string.Format(StringTable.GetString(-1943154947) + DecimalPlaces + StringTable.GetString(-1943155063), ltNum);
                ltNum = ValueConverter.ConvertTo<decimal>(ltSetValue);
            }

            base.SetValue(pNode, pFieldName, ltNum);
        }

        /// <summary>
        /// Clones new value as <see cref="Decimal"/> value.
        /// </summary>
        /// <returns>The cloned <see cref="Decimal"/> value.</returns>
        protected override object CloneNewValue()
        {
            return GetEditorValue();
        }
        #endregion //PropertySettings

        #region Other (12)
        //
        // Methods
        //

        /// <summary>
        /// Creates a numeric editor using the <see cref="EditorRepository" />.
        /// </summary>
        /// <param name="pNode">Node to edit.</param>
        /// <param name="pContext">The draw context.</param>
        /// <param name="pFont">The font of node.</param>
        /// <returns>
        /// The editor control implementing the <see cref="IEditorControl" /> interface.
        /// </returns>
        protected override IEditorControl CreateEditor(Node pNode, DrawContext pContext, Font pFont)
        {
            // The editor instance comes from the tree view's repository, so every setting below is
            // applied again each time editing starts.
            INumericEditorControl ltEditor = TreeView.EditorRepository.NumericEditor;

            ltEditor.Increment = Increment;
            ltEditor.DecimalPlaces = DecimalPlaces;
            ltEditor.Minimum = Minimum;
            ltEditor.Maximum = Maximum;
            // The value is assigned after the range and step, and before ValueChanged is
            // subscribed. Loading the initial value therefore does not trigger
            // ValidateAndApplyChanges.
            ltEditor.Value = GetValue<decimal>(pNode);
            // This subscription is paired with the unsubscribe in OnEditorHidden. Without it,
            // handlers would pile up on the repository editor.
            ltEditor.ValueChanged += OnEditorValueChanged;

            return ltEditor;
        }

        private void OnEditorValueChanged(object sender, EventArgs e)
        {
            //apply a new value and update editor bounds
            ValidateAndApplyChanges();
            // Every value change is applied to the node immediately, not only when editing ends.
            // The editor is then resized to fit the new text.
            UpdateEditor();
        }

        /// <summary>
        /// Handles the editor shown event to handle additional initializations of the editor.
        /// </summary>
        protected override void OnEditorShown()
        {
            GetNumericEditor().SelectAll();
        }

        /// <summary>
        /// Handles the editor hidden event to release event subscriptions and other resources.
        /// </summary>
        protected override void OnEditorHidden()
        {
            INumericEditorControl ltEdit = GetNumericEditor();
            ltEdit.ValueChanged -= OnEditorValueChanged;
            base.OnEditorHidden();
        }
        /// <summary>
        /// Handles the editor`s KeyDown event. End the editing if a user pressed the Enter key.
        /// </summary>
        /// <param name="pArgs">The KeyDown event arguments.</param>
        protected override void OnEditorKeyDown(KeyEventArgs pArgs)
        {
            if (pArgs.KeyCode == Keys.Return)
            {
                // Return ends the edit through the tree view with true. Every other key goes to
                // the base handler.
                TreeView.EndEdit(true);
            }
            else
            {
                base.OnEditorKeyDown(pArgs);
            }
        }

        /// <summary>
        /// Updates the editor bounds depending on editor value and node bounds.
        /// </summary>
        protected override void UpdateEditor()
        {
            string ltText = GetNumericEditor().Text;
            FlexibleTreeView ltView = TreeView;
            // For example, text 40 px wide plus a gap of 10 gives 50. GetPreferredWidth may then
            // adjust that width.
            int ltEditorWidth = TextHelper.MeasureText(ltText, ltView, EditorControl.Font).Width + GetEditorGapWidth(EditorControl.Font);
            EditorControl.GetPreferredWidth(ref ltEditorWidth);
            // The width is capped at the space from the editor's left edge to the right of the
            // display rectangle. With a display width of 300 and an editor X of 280, the cap is
            // 20.
            int ltWidth = Math.Min(ltEditorWidth, TreeView.NodeDisplayRectangle.Width - EditorControl.Location.X);
            ValidateEditorWidth(ref ltWidth);
            EditorControl.Width = ltWidth;
        }
        #endregion //Other

        protected override void ApplyChanges()
        {
            // EditorNewValue is unboxed to decimal before being stored.
            SetValue(EditNode, (decimal)EditorNewValue);
        }
    }
}
