using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DorvoNia
{
    /// <summary>
    /// Packet building and drawing helpers shared by the screens.
    /// </summary>
    public static class Toolbox
    {
        // Values go in little-endian, the order BitConverter reads them back in.
        public static void ToBytes(short value, ref byte[] data, int offset)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, data, offset, 2);
        }

        public static void ToBytes(ushort value, ref byte[] data, int offset)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, data, offset, 2);
        }

        public static void ToBytes(uint value, ref byte[] data, int offset)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, data, offset, 4);
        }

        /// <summary>
        /// The largest font from max down to min points, in whole points, whose text fits size;
        /// min when none fits.
        /// </summary>
        public static Font MaxFont(double min, double max, Size size, string text, Font font)
        {
            for (double points = max; points > min; points -= 1.0)
            {
                Font f = new Font(font.FontFamily, (float)points, font.Style, GraphicsUnit.Point);
                Size needed = TextRenderer.MeasureText(text, f);
                if (needed.Width <= size.Width && needed.Height <= size.Height)
                    return f;
                f.Dispose();
            }
            return new Font(font.FontFamily, (float)min, font.Style, GraphicsUnit.Point);
        }

        public static void DrawRoundRect(Graphics g, Pen p, float x, float y, float w, float h, float radius)
        {
            float d = Math.Min(2 * radius, Math.Min(w, h));
            if (d <= 0)
                return;
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddArc(x, y, d, d, 180, 90);
                path.AddArc(x + w - d, y, d, d, 270, 90);
                path.AddArc(x + w - d, y + h - d, d, d, 0, 90);
                path.AddArc(x, y + h - d, d, d, 90, 90);
                path.CloseFigure();
                g.DrawPath(p, path);
            }
        }

        /// <summary>
        /// A rounded frame 5 px outside the control's bounds, drawn on its parent.
        /// </summary>
        public static void EnclosingRoundRect(Graphics g, Pen p, Control c)
        {
            DrawRoundRect(g, p, c.Left - 5, c.Top - 5, c.Width + 10, c.Height + 10, 10);
        }
    }
}
