/*
 * Tests the link to a unit through Unit, which queues framed answers and captures what the client
 * writes. DorvoNia connects, asks for data and reads the answers through its port. Parser and RF
 * are also checked on their own. Parser keeps static state, so each parse begins with Reset.
 */
using System;
using System.Linq;
using BumbleBee_Toughbook;
using DorvoNia;
using Xunit;

namespace MidaVex.Tests
{
    [Collection("unit")]
    public class UnitLinkTests
    {
        /// <summary>
        /// One band, 48000 to 50000; the start-up test expects these shown as [ 2400 - 2500 MHz ].
        /// </summary>
        static readonly byte[] Bands = Unit.Bytes((ushort)1, 48000u, 50000u);

        [Fact]
        public void StartUpExchangeStoresTheUnitsAnswersAndAsksInOrder()
        {
            using (Unit unit = new Unit())
            {
                DorvoNia.DorvoNia d = new DorvoNia.DorvoNia();
                Assert.True(d.Connect());
                d.GetFirmwareVersion();
                unit.Send(1, Unit.Bytes("FW1.25"));
                unit.Send(2, Unit.Bytes("SN0042"));
                unit.Send(7, Bands);
                // An unrequested record 10 whose first value, 55, the test expects as the power
                // string "55%".
                unit.Send(10, Unit.Bytes((byte)0, (ushort)55, (ushort)7400, (ushort)512));
                // All four answers are queued before this single read.
                d.Port.ReadRecords();

                Assert.Equal("FW1.25", d.FirmwareVersion);
                Assert.Equal("SN0042", d.SerialNumber);
                Assert.Equal("( [ 2400 - 2500 MHz ] )", d.ToBandString());
                string s; System.Drawing.Color c;
                d.ToPowerString(out s, out c);
                Assert.Equal("55%", s);
                // Only IDs 1, 2 and 7 are requested, in that order; in each request the byte after
                // the ID equals the ID.
                Assert.Equal(new byte[] { 0x10, 0x02, 1, 1, 0x10, 0x03, 0x10, 0x02, 2, 2, 0x10, 0x03, 0x10, 0x02, 7, 7, 0x10, 0x03 }, unit.Received());
                d.Disconnect();
            }
        }

        [Fact]
        public void NoUnitFolderMeansNoConnection()
        {
            // Connect fails when this variable names a folder that does not exist.
            Environment.SetEnvironmentVariable("MIDAVEX_UNIT", "/nonexistent/midavex");
            Assert.False(new DorvoNia.DorvoNia().Connect());
        }

        /// <summary>
        /// Feeds bytes one at a time and returns the ID and data of the first complete record, or
        /// null if no record completes.
        /// </summary>
        static byte[] Parse(byte[] wire)
        {
            Parser.Reset();
            foreach (byte b in wire)
            {
                Parser.Process(b);
                if (Parser.RecordComplete())
                    return new[] { Parser.RecordID }.Concat(Parser.RecordData.Take((int)Parser.RecordLength)).ToArray();
            }
            return null;
        }

        [Fact]
        public void ParserUndoesTheDoubledDleAndChecksTheChecksum()
        {
            byte[] record = Parse(Unit.Frame(0x10, 0x10, 0x05));
            Assert.Equal(new byte[] { 0x10, 0x10, 0x05, 0x05 }, record);

            byte[] bad = Unit.Frame(5, 1);
            // Flips the byte just before the closing DLE ETX, so the checksum fails and no record
            // completes.
            bad[bad.Length - 3] ^= 0xFF;
            Assert.Null(Parse(bad));
        }

        [Fact]
        public void ParserDropsAnAbandonedFrameAndReadsTheNext()
        {
            // DLE followed by 0x07 abandons the first frame, and the parser still reads the next
            // one.
            byte[] wire = new byte[] { 0x10, 0x02, 5, 1, 0x10, 0x07 }.Concat(Unit.Frame(6, 2)).ToArray();
            Assert.Equal(new byte[] { 6, 2, 4 }, Parse(wire));
        }

        [Fact]
        public void FormatDoublesEveryDle()
        {
            // Format adds the DLE STX and DLE ETX framing but no checksum.
            Parser.Format(new byte[] { 1, 0x10, 0x11 }, 3);
            Assert.Equal(new byte[] { 0x10, 0x02, 1, 0x10, 0x10, 0x11, 0x10, 0x03 }, Parser.RecordOut.Take((int)Parser.RecordOutLength).ToArray());
        }

        [Fact]
        public void BandDataHoldsFrequenciesInsideTheBand()
        {
            RF rf = new RF();
            // Two bands in 18 bytes: a two-byte count, then four four-byte edges.
            rf.Load(Unit.Bytes((ushort)2, 48000u, 50000u, 100000u, 101000u), 18);
            // InBand takes a quarter of a step count, as SpectrumParms.Validate passes it.
            Assert.True(rf.InBand(48000 / 4));
            Assert.False(rf.InBand(47996 / 4));
            Assert.False(rf.InBand(60000 / 4));
            // A value below the first band goes to its lower edge plus 1.
            Assert.Equal(2401.0, rf.Normalize(2390.0, 1.0));
            Assert.Equal(2498.0, rf.Normalize(2499.5, 0, 2));
            Assert.Equal(5010.0, rf.Normalize(5010.0, 1.0));
            // 4000 falls between the bands and goes to the second band's lower edge plus 1.
            Assert.Equal(5001.0, rf.Normalize(4000.0, 1.0));
        }
    }
}
