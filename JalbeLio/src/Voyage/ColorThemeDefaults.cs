namespace Voyage
{
  public static class ColorThemeDefaults
  {
    public struct ThemeColor
    {
      public byte Red;
      public byte Green;
      public byte Blue;

      public ThemeColor(byte red, byte green, byte blue)
      {
        Red = red;
        Green = green;
        Blue = blue;
      }
    }

    /// <summary>
    /// The Voyage Builder's background: the dark theme's base colour.
    /// </summary>
    public static readonly ThemeColor DefaultBackgroundColor = new ThemeColor(30, 30, 30);
  }
}
