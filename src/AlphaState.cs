/// <summary>
/// Stores an integer alpha level and an enabled flag through plain accessors that apply no range
/// checks.
/// </summary>
internal sealed class AlphaState
{
   private int _alphaLevel;
   private bool _enabled;
   
   public int GetAlphaLevel()
   {
      return _alphaLevel;
   }
   
   public void SetAlphaLevel(int value)
   {
      _alphaLevel = value;
   }
   
   public bool IsEnabled()
   {
      return _enabled;
   }
   
   public void SetEnabled(bool value)
   {
      _enabled = value;
   }
}
