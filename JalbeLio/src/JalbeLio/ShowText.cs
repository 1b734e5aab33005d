using System.Collections.Generic;

namespace JalbeLio
{
    /// <summary>
    /// Where a text overlay is (X, Y, W, H) and whether it is open.
    /// </summary>
    public class ShowText
    {
        public bool OverlayOpen { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int W { get; set; }
        public int H { get; set; }

        /// <summary>
        /// The settings the overlay is drawn with: this text's own.
        /// </summary>
        public ShowText DrawSettings()
        {
            return this;
        }
    }

    /// <summary>
    /// The state of the game as the main window holds it: its text overlays.
    /// </summary>
    public class IngameState
    {
        public DrawTexts drawTexts = new DrawTexts();
    }

    public class DrawTexts
    {
        public List<ShowText> showTexts = new List<ShowText> { new ShowText() };
    }
}
