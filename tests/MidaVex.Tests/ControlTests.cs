/*
 * Drives three controls directly on a form. A ButtonMenu lays out successive button sets, a
 * MultipathGrid subclass takes a swipe with no Slide handler, and a BarChart whose paint fails
 * must leave the named mutex DataPointsLock free. The nested subclass exists because OnMouseDown
 * and OnMouseUp are protected and it has to call them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DorvoNia;
using Xunit;

namespace MidaVex.Tests
{
    /// <summary>
    /// xUnit runs the classes in the "unit" collection one after another, never in parallel with
    /// each other.
    /// </summary>
    [Collection("unit")]
    public class ControlTests
    {
        [Fact]
        public void ButtonMenuLaysOutEachNewSetAndTakesAPressWithNobodyListening()
        {
            using (Form f = new Form())
            {
                f.Show();
                ButtonMenu bm = new ButtonMenu(f) { Width = 100, Height = 250 };
                bm.AddButtons(2);
                Button[] first = bm.Controls.OfType<Button>().ToArray();
                // Two 100 px buttons in a 250 px menu sit at 25 and 125, so the 50 px left over is
                // split evenly above and below them.
                Assert.Equal(new[] { 25, 125 }, first.Select(b => b.Top));
                Assert.True(first.All(b => b.Visible && b.Height == 100));

                bm.AddButtons(1);
                // A second AddButtons replaces the earlier set instead of adding to it, and the
                // single button then takes 200 px of the 250.
                Button b0 = Assert.Single(bm.Controls.OfType<Button>());
                Assert.Equal(200, b0.Height);
                // Nobody listens to Return, so the press must simply do nothing.
                b0.PerformClick();
            }
        }

        class Swipeable : MultipathGrid
        {
            public void Swipe(int dx)
            {
                // The press is at x 100 and the release at 100 + dx, so the horizontal travel is
                // exactly dx.
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 100, 50, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 100 + dx, 50, 0));
            }
        }

        [Fact]
        public void SwipeOnAGridWithNobodyListeningIsIgnored()
        {
            // A swipe of more than 50 px raises Slide, which nobody listens to here.
            new Swipeable().Swipe(80);
        }

        [Fact]
        public void BarChartFreesItsLockWhenAPaintFails()
        {
            using (Form f = new Form())
            {
                // No Y range is set, so drawing the bar divides by zero.
                BarChart bc = new BarChart(f);
                bc.AddBar(1, -50, Color.Red);
                Assert.ThrowsAny<Exception>(() => bc.DrawToBitmap(new Bitmap(bc.Width, bc.Height), bc.ClientRectangle));
                bool taken = false;
                // The lock is checked from a new thread because the thread that owns a mutex can
                // take it again. Only a different thread can show that it was really released.
                Thread other = new Thread(() =>
                {
                    Mutex m = Mutex.OpenExisting("DataPointsLock");
                    taken = m.WaitOne(1000);
                    if (taken)
                        m.ReleaseMutex();
                });
                other.Start();
                other.Join();
                Assert.True(taken);
            }
        }
    }
}
