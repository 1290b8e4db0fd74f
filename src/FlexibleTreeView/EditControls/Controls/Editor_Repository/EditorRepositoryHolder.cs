using QuataVik.FlexibleTreeView.Themes;
using System;
using System.Reflection;

namespace QuataVik.FlexibleTreeView.EditControls
{
    /// <summary>
    /// Holds set of editor controls. Use it to set what controls will bi shown to the user when he or she will edit editable columns at the grid or cells in the tree.
    /// </summary>
    [DefaultMember("Item")]
    public sealed class EditorRepositoryHolder
    {

        private bool _IsLocal;
        /// <summary>
        /// One slot per eEditorType, indexed by its integer value, so the enum values must run from
        /// 0 to count minus 1. The array is created on the first set; until then every lookup falls
        /// through.
        /// </summary>
        private IEditorControl[] _EditorControl;

        internal EditorRepositoryHolder(bool pIsLocal)
        {
            _IsLocal = pIsLocal;
        }

        /// <summary>
        /// Lookup order is this holder's slot, then ThemeManager.ActiveManager.EditorRepository for
        /// a holder made with pIsLocal false. A local holder with an empty slot returns null.
        /// </summary>
        private IEditorControl GetEditorControl(eEditorType pEditorType)
        {
            if (_EditorControl != null)
            {
                if (_EditorControl[(int)pEditorType] != null)
                    return _EditorControl[(int)pEditorType];
            }

            if (_IsLocal == false)  //get control from global theme if it's not set in the local theme
                return ThemeManager.ActiveManager.EditorRepository.GetEditorControl(pEditorType);

            return null;
        }

        private void SetEditorControl(eEditorType pEditorType, IEditorControl pEditorControl)
        {
            // A local holder rejects null. In a non-local holder, null empties the slot so lookups
            // fall through again.
            if (_IsLocal)
                if (pEditorControl == null)
                    throw new ArgumentNullException("pEditorControl");

            if (_EditorControl == null)
                _EditorControl = new IEditorControl[Enum.GetValues(typeof(eEditorType)).Length];

            _EditorControl[(int)pEditorType] = pEditorControl;
        }

        /// <summary>
        /// Gets or sets editor control which implements IComboBoxEditorControl interface ot be shown when user needs to edit combobox.
        /// </summary>
        public IComboBoxEditorControl ComboBoxEditor
        {
            get
            {
                // Returns null when the stored control does not implement the requested interface.
                return GetEditorControl(eEditorType.ComboBox) as IComboBoxEditorControl;
            }
            set
            {
                SetEditorControl(eEditorType.ComboBox, value);
            }
        }

        /// <summary>
        /// Gets or sets editor control which implements ITextBoxEditorControl interface ot be shown when user needs to edit textbox.
        /// </summary>
        public ITextBoxEditorControl TextBoxEditor
        {
            get
            {
                return GetEditorControl(eEditorType.TextBox) as ITextBoxEditorControl;
            }
            set
            {
                SetEditorControl(eEditorType.TextBox, value);
            }
        }

        /// <summary>
        /// Gets or sets editor control which implements INumericEditorControl interface ot be shown when user needs to edit numeric value.
        /// </summary>
        public INumericEditorControl NumericEditor
        {
            get
            {
                return GetEditorControl(eEditorType.Numeric) as INumericEditorControl;
            }
            set
            {
                SetEditorControl(eEditorType.Numeric, value);
            }
        }

        /// <summary>
        /// Gets or sets editor control which implements IDateTimeEditorControl interface ot be shown when user needs to edit datetime values.
        /// </summary>
        public IDateTimeEditorControl DateTimeEditor
        {
            get
            {
                return GetEditorControl(eEditorType.DateTime) as IDateTimeEditorControl;
            }
            set
            {
                SetEditorControl(eEditorType.DateTime, value);
            }
        }
    }
}
