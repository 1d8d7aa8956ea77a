/*
 * Paints arrows and rotated text onto a Graphics surface by moving the origin to an anchor point,
 * rotating it, drawing in that local frame, and then undoing the rotation and the move in reverse
 * order, so the caller's transform is left as it was. Angles are negated, so a positive value
 * turns counterclockwise on screen, where y grows downward.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DorvoNia
{
    static class Draw
    {
        public static void Arrow(Graphics g, Int16 deg,Point ctr,int len, Color c)
        {
            Pen blackPen = new Pen(c, 3);
            float fy = len;
            // The shaft runs along the local x axis out from the centre, so with deg 90 the arrow
            // points straight up.
            g.TranslateTransform(ctr.X, ctr.Y);
            g.RotateTransform(-deg);

            SolidBrush b = new SolidBrush(c);
            GraphicsPath arrow = new GraphicsPath();
            // The head is a triangle from the shaft end at len to its tip at len + 20, spanning 10
            // pixels to either side.
            arrow.AddLine(fy, -10, fy + 20, 0);
            arrow.AddLine(fy , 10, fy + 20, 0);
            arrow.AddLine(fy , 10, fy,-10);
            g.FillPath(b, arrow);
            g.FillEllipse(Brushes.Gray, fy-3, -10, 6, 20);
            g.DrawEllipse(blackPen,fy-3,-10,6,20);
            g.DrawLine(blackPen, 0f, 0f, fy, 0f);
            blackPen.Dispose();
            b.Dispose();
            arrow.Dispose();

            // The rotation is undone before the translation; swapping these would leave the origin
            // displaced.
            g.RotateTransform(deg);
            g.TranslateTransform(- ctr.X, -ctr.Y);
        }

        public const byte UP = 1;
        public const byte DOWN = 2;
        public const byte LEFT = 3;
        public const byte RIGHT = 4;

        public static void RotatedText(Graphics g, String s, int angle, System.Drawing.Font f, SolidBrush b, float x, float y)
        {
            g.TranslateTransform(x,y);
            g.RotateTransform(-angle);
            g.DrawString(s, f, b, 0, 0);
            g.RotateTransform(angle);
            g.TranslateTransform(-x, -y);
        }


        public static void BoxRotatedText(Graphics g, String s, int angle, System.Drawing.Font f, SolidBrush b, RectangleF r)
        {
            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Center;
            fmt.LineAlignment = StringAlignment.Center;

            // The rotation pivots on the rectangle's corner, not its centre, so the centred text
            // turns around r.X, r.Y.
            g.TranslateTransform(r.X, r.Y);
            g.RotateTransform(-angle);
            g.DrawString(s, f, b, new RectangleF(0, 0, r.Width, r.Height), fmt);
            g.RotateTransform(angle);
            g.TranslateTransform(-r.X, -r.Y);
        }
    }
}
