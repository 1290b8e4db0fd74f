/*
 * Asks a handler for the text of one localizable resource: the resource and its default text are
 * set at construction, and the handler answers through LocalizedText.
 */
using System;

namespace QuataVik.FlexibleTreeView {

    public class LocalizeTextEventArgs : EventArgs {
        #region Private Variables

        private eLocalizableResource pResource;
        private string pDefaultValue;
        private string pLocalizedText;

        #endregion

        #region Constructors

        public LocalizeTextEventArgs(eLocalizableResource pResource, string pDefaultValue) {
            this.pResource = pResource;
            this.pDefaultValue = pDefaultValue;
        }

        #endregion

        #region Properties

        public eLocalizableResource Resource {
            get { return pResource; }
        }

        public string DefaultValue {
            get { return pDefaultValue; }
        }

        /// <summary>
        /// Starts out null, because the constructor leaves it unset and does not copy DefaultValue
        /// into it.
        /// </summary>
        public string LocalizedText {
            get { return pLocalizedText; }
            set { pLocalizedText = value; }
        }

        #endregion
    }

}
