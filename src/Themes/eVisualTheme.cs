/*
 * Enumerates visual themes; Browsable(false) hides Custom from property browsers.
 */
using System.ComponentModel;

namespace QuataVik.FlexibleTreeView.Themes
{
    public enum eVisualTheme
    {
        Global,

        System,
		Office2007Blue,

        [Browsable(false)]
        Custom	// Custom theme	
	}
}
