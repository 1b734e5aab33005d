using System;
using SharpDX;
using SharpDX.Mathematics.Interop;

namespace JalbeLio
{
    public static class ArrowRenderer
    {
        /// <summary>
        /// Draws a shaft of scale * tileSize pixels from offset in the direction of angle, with a
        /// head of two strokes at its tip, and the text beside the tail.
        /// </summary>
        public static void DrawArrow(DxGraphics graphics, string html, int scale, Vector2 offset, int angle, float tileSize, RawColor4 color)
        {
            float length = scale * tileSize;
            double radians = angle * Math.PI / 180.0;
            var tip = new Vector2(offset.X + (float)(Math.Cos(radians) * length), offset.Y + (float)(Math.Sin(radians) * length));
            float head = Math.Max(6f, length / 4f);
            graphics.DrawLine(offset, tip, color, 3f);
            foreach (double side in new[] { 150.0, -150.0 })
            {
                double wing = radians + side * Math.PI / 180.0;
                graphics.DrawLine(tip, new Vector2(tip.X + (float)(Math.Cos(wing) * head), tip.Y + (float)(Math.Sin(wing) * head)), color, 3f);
            }
            if (!string.IsNullOrEmpty(html))
            {
                graphics.DrawText(html, new Vector2(offset.X + 4f, offset.Y + 4f), color);
            }
        }
    }
}
