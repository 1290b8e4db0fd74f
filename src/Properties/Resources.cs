/*
 * Holds fixed texts as read-only static properties whose getters each return a literal. The texts
 * are captions, labels and font names for the about dialog, plus messages whose names mark them
 * for exceptions. Nothing is read from resource files, so every read gives the same string.
 */
namespace QuataVik.FlexibleTreeView.Properties
{
    /// <summary>
    /// The texts of the about dialog and the exception messages of the library.
    /// </summary>
    internal static class Resources
    {
        #region About dialog

        internal static string AboutTitle { get { return "About FlexibleTreeView"; } }

        /// <summary>
        /// The font names are plain family names given as strings, so whoever uses them builds the
        /// Font objects.
        /// </summary>
        internal static string AboutFontName { get { return "Tahoma"; } }

        internal static string AboutButtonFontName { get { return "Tahoma"; } }

        internal static string AboutProductCaption { get { return "Product:"; } }

        internal static string AboutLicenseCaption { get { return "Licensed to:"; } }

        internal static string AboutCopyright { get { return "Copyright © 2021 QuataVik"; } }

        internal static string AboutClick { get { return "Copyright © 2021 QuataVik"; } }

        internal static string AboutWebsite { get { return "www.vendor.example"; } }

        internal static string AboutWebsiteCaption { get { return "Visit our website for more information:"; } }

        internal static string AboutTrial { get { return "Trial version"; } }

        internal static string AboutDemonstration { get { return "This is a trial version for evaluation only."; } }

        internal static string AboutFull { get { return "Buy the full version to remove the trial message and to get support and updates."; } }

        internal static string AboutContinue { get { return "Continue"; } }

        internal static string AboutBuy { get { return "Buy"; } }

        #endregion

        #region Exception messages

        internal static string ex__cannot_manage_orphan { get { return "The node is not attached to a tree view."; } }

        internal static string ex__node_is_not_selected { get { return "The node is not selected."; } }

        internal static string ex__not_move_child_node { get { return "The child node could not be moved."; } }

        internal static string ex__summaryLevelsCount_out_of_range { get { return "The count of summary levels must be -1 or greater."; } }

        /// <summary>{0}: the data field name, {1}: the node control's type.</summary>
        internal static string _BindableControlBindFieldError { get { return "The field '{0}' could not be bound by the node control {1}."; } }

        /// <summary>
        /// This message has no placeholders, unlike the one above it, so it reads the same for
        /// every field and node control.
        /// </summary>
        internal static string _BindableControlBindingFailedError { get { return "The node control could not bind to the node's data field."; } }

        internal static string ExNotValidValue { get { return "value"; } }

        /// <summary>
        /// The next three are fragments: the first two end with a space and CheckState starts with
        /// one, so "The type " + a type name + CheckState reads as one sentence.
        /// </summary>
        internal static string ValueMustBeConvertableTo { get { return "The value of type "; } }

        internal static string TypeMustBeConvertableTo { get { return "The type "; } }

        internal static string CheckState { get { return " cannot be converted to or from eCheckState."; } }

        #endregion
    }
}
