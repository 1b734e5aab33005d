using System.Drawing;
using System.Windows.Forms;

namespace JalbeLio
{
    /// <summary>
    /// GroupBox that carries the theme palette; UiTheme.ApplyMy copies the palette into it.
    /// </summary>
    public class MyGroupBox : GroupBox
    {
        public bool UseVisualStylesBackColor { get; set; }

        public Color AppBackground { get; set; }
        public Color InputTextAndBorderColor { get; set; }
        public Color FadedText_ButtonFrameOrCheckbox { get; set; }
        public Color FadedText_ContrastText { get; set; }
        public Color AppHighlight_LemonChiffon { get; set; }
        public Color AppHighlight_LightYellow { get; set; }
        public Color AppHighlight_CreamYellow { get; set; }
        public Color AppHighlight_PaleGoldenrod { get; set; }
        public Color AppHighlight_Khaki { get; set; }
        public Color AppBlue_PowderBlue { get; set; }
        public Color AppBlue_LightCyan { get; set; }
        public Color AppBlue_Azure { get; set; }
        public Color AppBlue_MediumTurquoise { get; set; }
        public Color AppWhite_SoftWhite { get; set; }
        public Color AppWhite_AliceBlue { get; set; }
        public Color AppWhite_Lavender { get; set; }
        public Color AppGreen_LightGreenish { get; set; }
        public Color AppGreen_LawnGreen { get; set; }
        public Color AppGreen_WoodsGreen { get; set; }
        public Color AppPink_SoftPink { get; set; }
        public Color AppPink_LightPink { get; set; }
        public Color AppPink_BoldPink { get; set; }
    }
}
