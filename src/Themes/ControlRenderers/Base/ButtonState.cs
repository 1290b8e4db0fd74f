/*
 * Names three button states: normal, hot and pressed.
 */
namespace QuataVik.FlexibleTreeView.Themes.ControlRenderers.Base
{
    public enum ButtonState
    {
        Normal,
        Hot,
        Pressed
    }
}
