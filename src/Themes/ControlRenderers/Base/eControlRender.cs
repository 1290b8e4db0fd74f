/*
 * Enumerates two control kinds: a progress bar and a button.
 */
namespace QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base
{
    public enum eControlRender
    {
        ProgressBar,
        Button
    }
}
