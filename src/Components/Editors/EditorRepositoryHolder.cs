/*
 * Holds one editor control per editor type, either for a single node or as a layer whose empty
 * slots fall back to the active theme's editor repository. Each typed property reads and writes
 * one slot through the private indexer.
 */
using System;
using QuataVik.FlexibleTreeView.Components.Editors;
using QuataVik.FlexibleTreeView.Themes;

namespace QuataVik.FlexibleTreeView.Components.Editors
{
    public sealed class EditorRepositoryHolder
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly bool m_isNodeHolder;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private IEditorControl[] m_holder;

        internal EditorRepositoryHolder(bool nodeHolder)
        {
            m_isNodeHolder = nodeHolder;
        }

        /// <summary>
        /// Slots are indexed by the enum's integer value, and the array is sized to the enum's
        /// member count and allocated on the first write. A node holder returns null for an unset
        /// slot and refuses null writes. Otherwise, writing null clears the slot so that reads fall
        /// back to the theme again.
        /// </summary>
        private IEditorControl this[eEditorType type]
        {
            get
            {
                if (m_holder != null && m_holder[(int) type] != null)
                    return m_holder[(int) type];

                return m_isNodeHolder ? null : ThemeManager.ActiveManager.EditorRepository[type];
            }
            set
            {
                if (m_isNodeHolder && value == null)
                    throw new ArgumentNullException(@"EditorControl",
                        @"The Editor control cannot be null.");

                if (m_holder == null) m_holder = new IEditorControl[Enum.GetValues(typeof(eEditorType)).Length];
                m_holder[(int) type] = value;
            }
        }

        public IComboBoxEditorControl ComboBoxEditor
        {
            // The as cast yields null if the control found does not implement the interface.
            get => this[eEditorType.ComboBox] as IComboBoxEditorControl;
            set => this[eEditorType.ComboBox] = value;
        }

        public ITextBoxEditorControl TextBoxEditor
        {
            get => this[eEditorType.TextBox] as ITextBoxEditorControl;
            set => this[eEditorType.TextBox] = value;
        }

        public INumericEditorControl NumericEditor
        {
            get => this[eEditorType.Numeric] as INumericEditorControl;
            set => this[eEditorType.Numeric] = value;
        }

        public IDateTimeEditorControl DateTimeEditor
        {
            get => this[eEditorType.DateTime] as IDateTimeEditorControl;
            set => this[eEditorType.DateTime] = value;
        }
    }
}
