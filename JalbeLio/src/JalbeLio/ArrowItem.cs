using SharpDX;
using SharpDX.Mathematics.Interop;

namespace JalbeLio
{
    /// <summary>
    /// One arrow of the in-game overlay: where it points from (Offset, in overlay pixels), which
    /// way (Angle, degrees clockwise from right), how long (Scale tiles of TileSize pixels), its
    /// colour and the text drawn beside it (Html).
    /// </summary>
    public class ArrowItem
    {
        /// <summary>
        /// Drawn by the Direct2D overlay only when set.
        /// </summary>
        public bool DXWinForm { get; set; }

        public string Html { get; set; }

        public float Scale { get; set; }

        public Vector2 Offset { get; set; }

        public float Angle { get; set; }

        public float TileSize { get; set; }

        public RawColor4 Color { get; set; }
    }
}
