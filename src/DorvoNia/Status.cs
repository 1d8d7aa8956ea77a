/*
 * Shows start-up progress as a list of coloured lines. Constructing a Status registers it in
 * Data.StatusScreen, and from then on Data.NewStatus forwards each line to it; lines sent before
 * that are dropped. Each colour sits in colors at the same index as its text in the list box, and
 * the owner-draw handler paints them together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorvoNia
{
    /// <summary>
    /// The startup screen: the lines of the start-up progress, each in its own colour.
    /// </summary>
    public class Status : MenuScreen
    {
        private ListBox lb;
        /// <summary>
        /// Kept parallel to lb.Items, because lb_DrawItem looks up each colour by item index.
        /// NewStatus and ClearStatus therefore always change both lists together.
        /// </summary>
        private List<Color> colors = new List<Color>();

        public Status(Control c)
            : base(Color.White)
        {
            lb = AddList();
            lb.DrawMode = DrawMode.OwnerDrawFixed;
            lb.ItemHeight = 30;
            lb.DrawItem += new DrawItemEventHandler(lb_DrawItem);
            Data.StatusScreen = this;
            Parent = c;
            Restore();
        }

        private void lb_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The index is -1 when the list box draws with no items.
            if (e.Index < 0)
                return;
            e.Graphics.FillRectangle(Brushes.Black, e.Bounds);
            using (Brush b = new SolidBrush(colors[e.Index]))
                e.Graphics.DrawString((string)lb.Items[e.Index], lb.Font, b, e.Bounds.X, e.Bounds.Y);
        }

        public void ClearStatus()
        {
            colors.Clear();
            lb.Items.Clear();
        }

        public void NewStatus(string s, Color c)
        {
            colors.Add(c);
            lb.Items.Add(s);
        }

        protected override void LayoutContent(Rectangle area)
        {
            lb.Bounds = area;
        }
    }

    /// <summary>
    /// Where the device code reports progress: the lines go to the startup status screen.
    /// </summary>
    public static class Data
    {
        internal static Status StatusScreen;

        public static void NewStatus(string s, Color c)
        {
            if (StatusScreen != null)
                StatusScreen.NewStatus(s, c);
        }
    }
}
