using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DorvoNia;
using Xunit;

namespace MidaVex.Tests
{
    [Collection("unit")]
    public class MainTests
    {
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static Main Start()
        {
            Environment.SetEnvironmentVariable("MIDAVEX_UNIT", null);
            Save.Write("ShowInstructions", 0);
            Main m = new Main();
            m.Show();
            // The menu replaces the status screen on the third tick of the start-up timer.
            DateTime until = DateTime.Now.AddSeconds(6);
            while (!Field<SlideMenu>(m, "sm").Visible && DateTime.Now < until)
                Application.DoEvents();
            return m;
        }

        static void Press(Main m, int mode)
        {
            Field<SlideMenu>(m, "sm").Controls.OfType<Button>().First(b => (int)b.Tag == mode).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void StartShowsNoUnitAndTheMenuOpensTheModes()
        {
            using (Main m = Start())
            {
                ListBox status = Field<ListBox>(Field<Status>(m, "st"), "lb");
                Assert.Equal("Cannot connect to MidaVex LTE...", status.Items[status.Items.Count - 1]);
                Assert.Equal(7, Field<SlideMenu>(m, "sm").Controls.OfType<Button>().Count());

                Press(m, 2);
                Assert.True(Field<Gps>(m, "gps").Visible);
                Assert.False(Field<SlideMenu>(m, "sm").Visible);
            }
        }

        [Fact]
        public void InfoShowsTheBatteryTheUnitReported()
        {
            using (Main m = Start())
            {
                Field<DorvoNia.DorvoNia>(m, "yflte").ProcessRecord(10, Unit.Bytes((byte)4, (ushort)55, (ushort)7400, (ushort)512), 7);
                Press(m, 5);
                ListBox info = Field<ListBox>(Field<SysInfo>(m, "si"), "lb");
                Assert.Contains("Battery          : 55 %", info.Items.Cast<string>());
                Assert.Contains("Supply voltage   : 11500 mV", info.Items.Cast<string>());
                Assert.Contains("External power   : Yes", info.Items.Cast<string>());
            }
        }
    }
}
