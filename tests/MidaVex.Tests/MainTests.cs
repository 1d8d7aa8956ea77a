using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Reads a private instance field by name. A misspelt name makes GetField return null, and
        /// the GetValue call then throws.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static Main Start(Unit unit = null)
        {
            if (unit == null)
                Environment.SetEnvironmentVariable("MIDAVEX_UNIT", null);
            // A 0 is stored for ShowInstructions before the form is built, so the form reads that
            // value on start-up.
            Save.Write("ShowInstructions", 0);
            Main m = new Main();
            m.Show();
            // The menu replaces the status screen on the third tick of the start-up timer.
            DateTime until = DateTime.Now.AddSeconds(6);
            // DoEvents lets the form's timers fire on this thread. After 6 s the form is returned
            // whether or not the menu has appeared.
            while (!Field<SlideMenu>(m, "sm").Visible && DateTime.Now < until)
                Application.DoEvents();
            return m;
        }

        static void Press(Main m, int mode)
        {
            // Each menu button's Tag holds its mode number. First throws if no button has that
            // number.
            Field<SlideMenu>(m, "sm").Controls.OfType<Button>().First(b => (int)b.Tag == mode).PerformClick();
            Application.DoEvents();
        }

        // Presses the visible button with this caption on a screen, waiting up to 3 s for it.
        static void Click(Control screen, string text)
        {
            DateTime until = DateTime.Now.AddSeconds(3);
            Button b;
            // If no visible button with that text appears within 3 s, b stays null and
            // PerformClick throws, so the test fails.
            while ((b = Buttons(screen).FirstOrDefault(x => x.Visible && x.Text == text)) == null && DateTime.Now < until)
                Application.DoEvents();
            b.PerformClick();
            Application.DoEvents();
        }

        // Runs a screen's once-a-second refresh now.
        static void Tick(Control screen)
        {
            // Calls the handler with a null sender, which is safe only as long as the handler
            // ignores its sender.
            screen.GetType().GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { null, EventArgs.Empty });
        }

        static IEnumerable<Button> Buttons(Control c)
        {
            // Searches depth-first, taking a control's own buttons first and then every
            // descendant's buttons, so buttons nested in panels are found too.
            return c.Controls.OfType<Button>().Concat(c.Controls.Cast<Control>().SelectMany(Buttons));
        }

        // The unit answers each of the records; the program reads them; what it sent since is returned.
        static byte[] Answer(Main m, Unit unit, params Tuple<byte, byte[]>[] records)
        {
            // The byte count taken before the records are sent means only the replies to these
            // records are returned. ReadRecords is called directly, so the records are handled now
            // and not on the program's own schedule.
            int before = unit.Received().Length;
            foreach (var r in records)
                unit.Send(r.Item1, r.Item2);
            Field<DorvoNia.DorvoNia>(m, "yflte").Port.ReadRecords();
            return unit.Received().Skip(before).ToArray();
        }

        // Answers the last mode request with the mode it asked for, then the other records.
        static byte[] AnswerMode(Main m, Unit unit, params Tuple<byte, byte[]>[] records)
        {
            // Byte 3 of the last command-3 packet is its first payload byte, which is the mode
            // that was requested. Echoing it back as record 3 confirms that mode.
            byte mode = Unit.LastPacket(unit.Received(), 3)[3];
            return Answer(m, unit, new[] { Tuple.Create((byte)3, new[] { mode }) }.Concat(records).ToArray());
        }

        // Starts with a unit, puts 2466.7 MHz in the list, opens LTE and its 2466.70 button, and
        // feeds cell 32 (sector 2, group 10) on 49334 steps.
        static Main OpenSingleFrequency(Unit unit, out byte[] chain)
        {
            Main m = Start(unit);
            // 2466.7 MHz is 49334 steps of 50 kHz, which is the value the unit is fed below.
            Settings.Frequencies[0] = 2466.7;
            Settings.FrequencyCount = 1;
            Settings.FrequencyListChanged = true;
            Press(m, 1);
            Click(Field<LTE>(m, "lte"), "2466.70");
            // chain gets what the program sends after the mode reply and records 14 and 35,
            // including the frequency packet checked by the next test.
            chain = AnswerMode(m, unit, Tuple.Create((byte)14, new byte[] { 1 }), Tuple.Create((byte)35, Unit.Bytes((ushort)20000)));
            Answer(m, unit, Tuple.Create((byte)33, Unit.Bytes(49334u)), Tuple.Create((byte)25, RecordTests.Basic(2, 10, -1600)));
            return m;
        }

        [Fact]
        public void SingleFrequencyScreenSendsItsFrequencyAndBandwidthAndListsItsCells()
        {
            using (Unit unit = new Unit())
            using (Main m = OpenSingleFrequency(unit, out byte[] chain))
            {
                // After DLE, STX and the command byte, byte 3 holds the list length (1) and bytes
                // 4 to 7 hold 49334 steps.
                byte[] frequency = Unit.LastPacket(chain, 14);
                Assert.Equal(1, frequency[3]);
                Assert.Equal(49334u, BitConverter.ToUInt32(frequency, 4));
                Assert.Equal(20000, BitConverter.ToUInt16(Unit.LastPacket(chain, 35), 3));
                // The return value is unused. The call is there only because LastPacket walks
                // below index 0 and throws if no command-36 packet was sent.
                Unit.LastPacket(chain, 36);
                List<LteItem> cells = Field<List<LteItem>>(Field<LTE_SINGLE>(m, "ltesf"), "lte_item");
                Assert.Equal(32, Assert.Single(cells).ID);
            }
        }

        [Fact]
        public void CellIdSendsTheCellsParametersAndMultipathSetsItsFlag()
        {
            using (Unit unit = new Unit())
            using (Main m = OpenSingleFrequency(unit, out byte[] chain))
            {
                // The button caption is the cell ID, 32 = 3 × group 10 + sector 2, as LTE derives
                // a physical cell ID.
                Click(Field<LTE_SINGLE>(m, "ltesf"), "32");
                Assert.True(Field<LTE_ID>(m, "lteid").Visible);
                // The command-34 packet carries the frequency in bytes 3 to 6, the sector in byte
                // 7, the group in bytes 8 and 9, and in bytes 12 and 13 a flag that is 0 here.
                byte[] id = Unit.LastPacket(AnswerMode(m, unit), 34);
                Assert.Equal(49334u, BitConverter.ToUInt32(id, 3));
                Assert.Equal(2, id[7]);
                Assert.Equal(10, BitConverter.ToUInt16(id, 8));
                Assert.Equal(0, BitConverter.ToUInt16(id, 12));

                Click(Field<LTE_ID>(m, "lteid"), "MULTIPATH");
                byte[] mp = Unit.LastPacket(AnswerMode(m, unit), 34);
                // The same packet sent after MULTIPATH differs in that flag, which goes from 0 to
                // 1.
                Assert.Equal(1, BitConverter.ToUInt16(mp, 12));
            }
        }

        [Fact]
        public void SingleFrequencyScreenListsEveryCellAndGivesAButtonToAsManyAsFit()
        {
            using (Unit unit = new Unit())
            using (Main m = OpenSingleFrequency(unit, out byte[] chain))
            {
                LTE_SINGLE single = Field<LTE_SINGLE>(m, "ltesf");
                // Groups 11 to 26 add 16 cells to cell 32 for 17 in all. Tick then refreshes the
                // screen without waiting a second.
                Answer(m, unit, Enumerable.Range(11, 16).Select(g => Tuple.Create((byte)25, RecordTests.Basic(0, (ushort)g, -1600))).ToArray());
                Tick(single);
                // The list holds two lines besides one line per cell, while only 16 of the 17
                // cells get a button.
                Assert.Equal(2 + 17, Field<ListBox>(single, "lb").Items.Count);
                Assert.Equal(16, Field<ButtonMenu>(single, "cm").ActiveButtons);
            }
        }

        [Fact]
        public void AnAddedFrequencyIsListedOnceWhenTheListIsOpenedAgain()
        {
            // With no unit and FrequencyListChanged left as the earlier tests set it, this
            // exercises only the list screen and the keypad.
            using (Main m = Start())
            {
                Settings.Frequencies[0] = 2490.0;
                Settings.FrequencyCount = 1;
                Press(m, 1);
                Click(Field<LTE>(m, "lte"), "FREQ LIST");
                FrequencyList fl = Field<FrequencyList>(m, "fl");
                Click(fl, "ADD");
                foreach (string key in new[] { "2", "4", "6", "6", ".", "7", "ENTER" })
                    Click(Field<NumericEntry>(m, "ne"), key);
                Click(fl, "RETURN");
                Click(Field<LTE>(m, "lte"), "FREQ LIST");
                // 2466.7 appears once, after the 2490.0 placed in slot 0, and both are shown with
                // two decimals.
                Assert.Equal(new[] { "2490.00", "2466.70" }, Field<ListBox>(fl, "lbFrequencies").Items.Cast<string>());
            }
        }

        [Fact]
        public void StartAndStopFollowAnEnteredCentreWhenTheRefreshComesBeforeItsSweep()
        {
            using (Unit unit = new Unit())
            using (Main m = Start(unit))
            {
                Spectrum sp = Field<Spectrum>(m, "sp");
                // Record 7 gives the band as 48000 to 50000 steps, that is 2400 to 2500 MHz.
                Answer(m, unit, Tuple.Create((byte)7, Unit.Bytes((ushort)1, 48000u, 50000u)));
                Press(m, 0);
                // The sweep shown spans 1000 bins from 49000, which is 2450 to 2500 MHz, with the
                // centre at 2475 and a 50 MHz span.
                AnswerMode(m, unit, Tuple.Create((byte)19, RecordTests.Spectrum(12, 49000, 1000, 160, 49000, -90)));
                Click(sp, "FREQUENCY");
                Click(sp, "CENTER");
                foreach (string key in new[] { "2", "4", "3", "0", "ENTER" })
                    Click(Field<NumericEntry>(m, "ne"), key);
                // This refresh runs before any sweep for the new centre arrives. The record that
                // follows starts at 48100 steps, which is 2405 MHz.
                Tick(sp);
                Answer(m, unit, Tuple.Create((byte)19, RecordTests.Spectrum(12, 48100, 1000, 160, 48100, -90)));
                Tick(sp);
                ListBox lines = Field<ListBox>(sp, "lbSpectrumInfo2");
                // Centre 2430 with the 50 MHz span kept gives a start of 2405 and a stop of 2455.
                Assert.Equal("START : 2405.0000 MHz", lines.Items[0]);
                Assert.Equal("STOP  : 2455.0000 MHz", lines.Items[1]);
            }
        }

        [Fact]
        public void StartShowsNoUnitAndTheMenuOpensTheModes()
        {
            using (Main m = Start())
            {
                ListBox status = Field<ListBox>(Field<Status>(m, "st"), "lb");
                // Without a unit, the last status line reports the failed connection.
                Assert.Equal("Cannot connect to MidaVex LTE...", status.Items[status.Items.Count - 1]);
                // The menu holds 7 mode buttons. Mode 2 opens the GPS screen and hides the menu.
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
                // The payload is a byte and three ushorts, 7 bytes, which matches the count
                // passed. The lines asserted below are what the info screen derives from these
                // fields.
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
