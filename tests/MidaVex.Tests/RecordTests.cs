/*
 * Feeds hand-built unit records to DorvoNia, SpectrumData, Settings, Log and PostProcess and
 * checks what they decode, send or write. Spectrum and Basic build the payloads of records 19 and
 * 25, which MainTests reuses. Fields are little-endian as BitConverter writes them on the usual
 * hardware. Frequencies are counted in 50 kHz steps, so 48000 is 2400 MHz and 15020 is 751 MHz.
 * Tests that need a device open a Unit first, and the rest call ProcessRecord directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using BumbleBee_Toughbook;
using DorvoNia;
using Xunit;

namespace MidaVex.Tests
{
    [Collection("unit")]
    public class RecordTests
    {
        /// <summary>
        /// In the layout, start and bins come after four fixed fields and a byte, then the fixed
        /// (ushort)1, the sample count, the first bin, the RSSI count, and one short per RSSI
        /// value.
        /// </summary>
        internal static byte[] Spectrum(ushort flags, uint start, uint bins, ushort samples, uint first, params short[] rssi)
        {
            return Unit.Bytes(flags, (short)-80, (ushort)0, (short)-40, (byte)1, start, bins, (ushort)1, samples, first, (ushort)rssi.Length)
                .Concat(rssi.SelectMany(r => BitConverter.GetBytes(r))).ToArray();
        }

        [Fact]
        public void SpectrumRecordGivesCentreSpanResBwAndRangeChange()
        {
            SpectrumData sd = new SpectrumData();
            byte[] r = Spectrum(12, 48000, 2000, 160, 48000, -90, -80);
            sd.Load(r, (uint)r.Length);
            // 2000 bins from 48000 run to 50000, so the span is 100 MHz and the centre is 49000
            // steps, which is 2450 MHz.
            Assert.Equal(2450.0, sd.Center(), 6);
            Assert.Equal(100.0, sd.Span(), 6);
            Assert.Equal(500, sd.GetResBW());
            Assert.Equal(new short[] { -90, -80 }, sd.rssi);
            Assert.True(sd.RangeChanged);
            Assert.False(sd.TriggerData);
            // Same start and bin count as before, so the range is unchanged. Only the flags and
            // first bin differ, and the trigger flag flips to true.
            r = Spectrum(15, 48000, 2000, 160, 48002, -70);
            sd.Load(r, (uint)r.Length);
            Assert.False(sd.RangeChanged);
            Assert.True(sd.TriggerData);
        }

        [Fact]
        public void CentreFrequencyOnBandDataSendsTheScanPacket()
        {
            using (Unit unit = new Unit())
            {
                DorvoNia.DorvoNia d = new DorvoNia.DorvoNia();
                Assert.True(d.Connect());
                // The band 48000 to 50000 is loaded from record 7 into Rf and then into SpecParms,
                // with the sweep set to the whole 2400 to 2500 MHz band.
                d.ProcessRecord(7, Unit.Bytes((ushort)1, 48000u, 50000u), 10);
                d.SpecParms.LoadRf(ref d.Rf);
                d.SpecParms.StartBin = 48000;
                d.SpecParms.NumberOfBins = 2000;
                d.SetCenterFrequency(2410.0);
                byte[] sent = unit.Received();
                // The offsets count from the start of the sent bytes. Byte 2 is the command, and
                // bytes 12 to 15 and 16 to 19 hold the start and the bin count.
                Assert.Equal(6, sent[2]);
                // Centre 2410 shrinks the 100 MHz span to 20 MHz to stay inside the band.
                Assert.Equal(48000u, BitConverter.ToUInt32(sent, 12));
                // 2410 MHz is only 10 MHz above the band's lower edge, so the sweep runs 2400 to
                // 2420, which is 400 bins from 48000.
                Assert.Equal(400u, BitConverter.ToUInt32(sent, 16));
                d.Disconnect();
            }
        }

        [Fact]
        public void EnteredSweepSurvivesTheSpectrumModeReply()
        {
            using (Unit unit = new Unit())
            {
                DorvoNia.DorvoNia d = new DorvoNia.DorvoNia();
                Assert.True(d.Connect());
                // The band record and the mode reply are queued before the single ReadRecords, so
                // both arrive together once the mode request is out.
                unit.Send(7, Unit.Bytes((ushort)1, 48000u, 50000u));
                d.SetMode(DorvoNia.DorvoNia.SPECTRUM_MODE);
                unit.Send(3, DorvoNia.DorvoNia.SPECTRUM_MODE);
                d.Port.ReadRecords();
                d.SetCenterFrequency(2430.0);
                byte[] entered = Unit.LastPacket(unit.Received(), 6);
                // Recording how many bytes were sent so far lets the later search skip the packet
                // for the entered centre.
                int before = unit.Received().Length;

                // Returning to the spectrum screen asks for the mode again; the reply restores the sweep.
                d.SetMode(DorvoNia.DorvoNia.SPECTRUM_MODE);
                unit.Send(3, DorvoNia.DorvoNia.SPECTRUM_MODE);
                d.Port.ReadRecords();
                byte[] sent = Unit.LastPacket(unit.Received().Skip(before).ToArray(), 6);
                Assert.Equal(BitConverter.ToUInt32(entered, 12), BitConverter.ToUInt32(sent, 12));
                Assert.Equal(BitConverter.ToUInt32(entered, 16), BitConverter.ToUInt32(sent, 16));
                d.Disconnect();
            }
        }

        [Fact]
        public void MarkerGoesToCentreAndPeakAndTracks()
        {
            // Init resets the static marker state, which other tests may have changed.
            Settings.Init();
            Settings.MarkerControl = 1;
            Settings.ToggleMarker();
            Assert.Equal((int)Settings.States.ON, Settings.MarkerState);
            // The first toggle turns the marker on at bin 49000, which is the centre of the 48000
            // to 50000 band.
            Assert.Equal(49000u, Settings.MarkerBin);
            Settings.MaxRssiBin = 48500; Settings.MaxRssi = -33;
            // The peak marker jumps to MaxRssiBin. Tracking then changes the marker state to Peak.
            Settings.PeakMarker();
            Assert.Equal(48500u, Settings.MarkerBin);
            Settings.ToggleTrack();
            Assert.Equal((int)Settings.States.Peak, Settings.MarkerState);
            Settings.MarkerControl = 2;
            // With MarkerControl 2 the toggle turns the delta marker on and leaves the main marker
            // tracking the peak.
            Settings.ToggleMarker();
            Assert.Equal((int)Settings.States.ON, Settings.DeltaState);
            Assert.Equal((int)Settings.States.Peak, Settings.MarkerState);
        }

        static byte[] Gps()
        {
            // Takes 52 bytes. The sign byte 1 makes the latitude negative in the CSV, the raw
            // 5000000000 times 2e-8 gives the 100 m altitude, and 9, 5 and 7 give the time
            // 09:05:07.
            return Unit.Bytes(51.5, (byte)1, -0.125, 5000000000UL, (byte)0, 250000000UL, 4500000000UL,
                (ushort)2026, (byte)12, (byte)13, (byte)9, (byte)5, (byte)7, (byte)6, (byte)9, (byte)3);
        }

        [Fact]
        public void GpsRecordReachesTheGpsHandlers()
        {
            DorvoNia.DorvoNia d = new DorvoNia.DorvoNia();
            GPSData seen = null;
            d.OnGpsData += (s, g) => seen = g;
            byte[] r = Gps();
            d.ProcessRecord(16, r, (uint)r.Length);
            Assert.Equal(51.5, seen.LatDegrees);
            Assert.Equal(1, seen.LatitudeSign);
            Assert.Equal(-0.125, seen.LonDegrees);
            Assert.Equal(100.0, seen.Altitude * 2e-08, 6);
            Assert.Equal(2026, seen.Year);
            Assert.Equal(7, seen.Second);
            Assert.True(seen.Lock2D && seen.Lock3D);
        }

        internal static byte[] Basic(byte sector, ushort group, short rssi)
        {
            // The first ushort is the sub-record type and the second is its payload length.
            // Fifteen bytes follow: sector, group, two bytes and five shorts.
            return Unit.Bytes((ushort)1, (ushort)15, sector, group, (byte)0, (byte)1, (short)0, (short)0, (short)-1600, rssi, (short)-160);
        }

        [Fact]
        public void LteRecordSkipsEachPayloadByItsLength()
        {
            DorvoNia.DorvoNia d = new DorvoNia.DorvoNia();
            LteData seen = null;
            d.OnLteData += (s, l) => seen = l;
            // An unknown record, basic info two bytes longer than its fields, a two-sample cell
            // spectrum, then one multipath pair.
            byte[] r = Unit.Bytes((ushort)9, (ushort)4, (ushort)1, (ushort)0xFF)
                .Concat(Basic(2, 10, -1600).Select((b, i) => i == 2 ? (byte)17 : b)).Concat(Unit.Bytes((short)7))
                .Concat(Unit.Bytes((ushort)3, (ushort)4, (short)-50, (short)-60))
                .Concat(Unit.Bytes((ushort)2, (ushort)4, (short)300, (short)-400)).ToArray();
            d.ProcessRecord(25, r, (uint)r.Length);
            Assert.Equal(32, seen.ID);
            Assert.Equal(-1600, seen.RSSI);
            // The two cell-spectrum samples sum to -110.
            Assert.Equal(-110, seen.SpecTotal);
            Assert.True(seen.MultipathLoaded);
            Assert.Equal(300, seen.Mp[0].re);
            Assert.Equal(-400, seen.Mp[0].im);
            // Only one multipath pair was sent, so the second stays zero.
            Assert.Equal(0, seen.Mp[1].re);
        }

        [Fact]
        public void LogHoldsTheHeaderTheListAndEachRecordAsSent()
        {
            string file = Path.GetTempFileName();
            try
            {
                DorvoNia.DorvoNia d = new DorvoNia.DorvoNia();
                d.ProcessRecord(7, Unit.Bytes((ushort)1, 48000u, 50000u), 10);
                Log.SetReference(d);
                Log.FileName = file;
                Log.WriteMode = Log.WM_OVERWRITE;
                // The log begins with a record 0 carrying 42 bytes, then a record 15 of 65 bytes.
                // Each record is an id byte, a ushort length, then the payload.
                Log.Open();
                byte[] gps = Gps();
                Log.Write(16, gps, (uint)gps.Length);
                Log.Close();
                byte[] bytes = File.ReadAllBytes(file);
                Assert.Equal(0, bytes[0]);
                Assert.Equal(42, BitConverter.ToUInt16(bytes, 1));
                Assert.Equal(15, bytes[45]);
                // The GPS record follows the 3 + 42 header and the 3 + 65 record at offset 45.
                Assert.Equal(16, bytes[45 + 3 + 65]);
                Assert.Equal(3 + 42 + 3 + 65 + 3 + 52, bytes.Length);

                Log.WriteMode = Log.WM_APPEND;
                Log.Open();
                Log.Close();
                // Reopening in append mode adds 68 bytes, the size of one framed 65-byte record,
                // and writes no second header.
                Assert.Equal(bytes.Length + 68, new FileInfo(file).Length);

                PostProcess.DataType = PostProcess.DT_GPS;
                PostProcess.SK_GPSLatitude = true; PostProcess.SK_GPSLongitude = false; PostProcess.SK_GPSAltitude = true;
                PostProcess.SK_GPSVelocity = PostProcess.SK_GPSBearing = PostProcess.SK_GPSDate = PostProcess.SK_GPSSatellites = PostProcess.SK_GPSLock = false;
                PostProcess.SK_GPSTime = true;
                string csv = file + ".csv";
                // A decimal-comma culture must not split the table's numbers into two columns.
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try { Assert.Equal(1, PostProcess.Process(file, csv)); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
                // Only the latitude, altitude and time columns are selected, in that order, each
                // with a point as decimal separator.
                Assert.Equal(new[] { "Latitude,Altitude (m),Time", "-51.500000,100.000,09:05:07" }, File.ReadAllLines(csv));
                File.Delete(csv);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LteProcessingTakesTheFrequencyFromTheChangeRecords()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (BinaryWriter w = new BinaryWriter(File.Create(file)))
                {
                    foreach (var rec in new[] { Tuple.Create((byte)33, Unit.Bytes(15020u)), Tuple.Create((byte)25, Basic(2, 10, -1600)) })
                    {
                        // Builds the same framing Log writes: id, then a ushort length, then the
                        // payload.
                        w.Write(rec.Item1); w.Write((ushort)rec.Item2.Length); w.Write(rec.Item2);
                    }
                }
                PostProcess.DataType = PostProcess.DT_LTE;
                PostProcess.LteDataType = 0;
                PostProcess.SK_LTEFrequency = PostProcess.SK_LTEBaseId = true;
                PostProcess.SK_LTEGroup = PostProcess.SK_LTESector = PostProcess.SK_LTERssi = PostProcess.SK_LTEType = false;
                PostProcess.SK_LTERsrp = PostProcess.SK_LTERsrq = PostProcess.SK_LTEPcinr = false;
                string csv = file + ".csv";
                Assert.Equal(1, PostProcess.Process(file, csv));
                // 15020 steps is 751.00 MHz, which is taken from record 33 and placed on cell 32's
                // row.
                Assert.Equal(new[] { "Frequency (MHz),Cell ID", "751.00,32" }, File.ReadAllLines(csv));
                File.Delete(csv);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FrequencyListChainSendsTheSavedListAndStoresTheReply()
        {
            using (Unit unit = new Unit())
            {
                DorvoNia.DorvoNia d = new DorvoNia.DorvoNia();
                Assert.True(d.Connect());
                Settings.Init();
                // 751.0 and 2490.0 MHz go out as 15020 and 49800 steps.
                Settings.Frequencies[0] = 751.0; Settings.Frequencies[1] = 2490.0;
                Settings.FrequencyCount = 2;
                Settings.FrequencyListChanged = true;
                d.SubMode = DorvoNia.DorvoNia.LSM_FREQUENCY_LIST;
                d.SendFrequencyList();
                // The literal 1 fills the params byte[] as a one-byte payload.
                unit.Send(14, 1);
                unit.Send(15, Unit.Bytes((byte)2, 15020u, 49800u));
                d.Port.ReadRecords();
                byte[] sent = unit.Received();
                // The first packet sent is command 14 with a length of 2, followed by the first
                // frequency in bytes 4 to 7.
                Assert.Equal(new byte[] { 0x10, 0x02, 14, 2 }, sent.Take(4).ToArray());
                Assert.Equal(15020u, BitConverter.ToUInt32(sent, 4));
                Assert.Equal(2, d.ReportedFrequencyListLength);
                Assert.Equal(49800u, d.ReportedFrequencyList[1]);
                // The reply's list is stored both on DorvoNia and in the saved settings, where
                // ScanList1 is the second entry.
                Assert.Equal(2, Restore.Read("ScanListCount", 0));
                Assert.Equal(49800, Restore.Read("ScanList1", 0));
                d.Disconnect();
            }
        }
    }
}
