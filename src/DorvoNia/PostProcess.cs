/*
 * Converts a binary log into a comma-separated table and keeps the choices that shape that table.
 * Process switches the thread to the invariant culture and calls Write. Write builds a column list
 * for the chosen data type from the SK_ toggles, writes a header, then walks the log record by
 * record and turns each matching record into rows. The toggles are found by reflection on their
 * SK_ prefix, so SaveToRegistry and RestoreFromRegistry store every one under PP_ plus its field
 * name. The static constructor restores them before first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using BumbleBee_Toughbook;

namespace DorvoNia
{
    /// <summary>
    /// The data-processing choices (the data type and the SK_ field toggles, kept through
    /// Save/Restore) and the processing itself: a log file as Log writes it (records of id, 2-byte
    /// length, data) becomes a comma-separated table of the chosen data type and fields.
    /// </summary>
    public static class PostProcess
    {
        /// <summary>
        /// The DT_ values index DataTypeNames, so the three names must stay in the order 0, 1, 2.
        /// </summary>
        public const int DT_GPS = 0;
        public const int DT_SPECTRUM = 1;
        public const int DT_LTE = 2;
        public static readonly string[] DataTypeNames = { "GPS", "SPECTRUM", "LTE" };

        /// <summary>
        /// Write and Chosen treat any value other than DT_GPS or DT_SPECTRUM as LTE.
        /// </summary>
        public static int DataType = DT_LTE;
        // LTE: 0 basic, 1 multipath, 2 spectrum.
        public static int LteDataType = 0;

        /// <summary>
        /// Each SK_ field decides whether its column is written. Its name, as is, forms the stored
        /// key (PP_SK_LTEFrequency), so renaming one leaves the value stored under the old key
        /// unread, and the initializer here applies instead.
        /// </summary>
        public static bool SK_LTEFrequency = true;
        public static bool SK_LTEBaseId = true;
        public static bool SK_LTEGroup = true;
        public static bool SK_LTESector = true;
        public static bool SK_LTERssi = true;
        public static bool SK_LTEType = false;
        public static bool SK_LTERsrp = true;
        public static bool SK_LTERsrq = true;
        public static bool SK_LTEPcinr = false;

        public static bool SK_GPSLatitude = true;
        public static bool SK_GPSLongitude = true;
        public static bool SK_GPSAltitude = true;
        public static bool SK_GPSVelocity = false;
        public static bool SK_GPSBearing = false;
        public static bool SK_GPSDate = true;
        public static bool SK_GPSTime = true;
        public static bool SK_GPSSatellites = false;
        public static bool SK_GPSLock = false;

        public static bool SK_SpecFrequency = true;
        public static bool SK_SpecRssi = true;
        public static bool SK_SpecRefLevel = false;
        public static bool SK_SpecResBW = false;

        /// <summary>
        /// Yields every public static field whose name starts with SK_. Save and Restore cast each
        /// value to bool, so a field with that prefix but another type would throw there.
        /// </summary>
        private static IEnumerable<FieldInfo> Toggles()
        {
            foreach (FieldInfo f in typeof(PostProcess).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (f.Name.StartsWith("SK_"))
                    yield return f;
        }

        /// <summary>
        /// Runs before any member is first used, so the fields start from stored values where they
        /// exist and from the initializers otherwise.
        /// </summary>
        static PostProcess()
        {
            RestoreFromRegistry();
        }

        public static void SaveToRegistry()
        {
            if (Save.Open() == 0)
            {
                Save.Value("PP_DataType", DataType);
                Save.Value("PP_LteDataType", LteDataType);
                // The order GetFields returns does not matter, since each field is stored under
                // its own name.
                foreach (FieldInfo f in Toggles())
                    Save.Value("PP_" + f.Name, (bool)f.GetValue(null));
                Save.Close();
            }
        }

        public static void RestoreFromRegistry()
        {
            if (Restore.Open() == 0)
            {
                // A value that is absent returns the current field value, so the initializers
                // above survive a first run with nothing stored.
                DataType = Restore.Value("PP_DataType", DataType);
                LteDataType = Restore.Value("PP_LteDataType", LteDataType);
                foreach (FieldInfo f in Toggles())
                    f.SetValue(null, Restore.Value("PP_" + f.Name, (bool)f.GetValue(null)));
                Restore.Close();
            }
        }

        /// <summary>
        /// One table column: whether it is written, its header text and how a record becomes its
        /// cell. Chosen is copied from the SK_ field when the list is built, so a toggle changed
        /// during Write takes effect only on the next call.
        /// </summary>
        private class Column
        {
            public bool Chosen;
            public string Name;
            public Func<object, string> Value;
            public Column(bool chosen, string name, Func<object, string> value) { Chosen = chosen; Name = name; Value = value; }
        }

        /// <summary>
        /// Scales a raw count by 2e-08 and negates it when negative is 1. For example, 150000000
        /// with negative 0 gives 3.0, and with negative 1 gives -3.0.
        /// </summary>
        private static double Raw(ulong value, byte negative)
        {
            return (negative == 1 ? -1.0 : 1.0) * value * 2e-08;
        }

        private static List<Column> GpsColumns()
        {
            // List order is column order. The satellites header holds a comma, so it fills two
            // header cells, matching its value "tracked,visible".
            return new List<Column> {
                new Column(SK_GPSLatitude, "Latitude", o => { GPSData g = (GPSData)o; return (g.LatitudeSign == 1 ? -g.LatDegrees : g.LatDegrees).ToString("F06"); }),
                new Column(SK_GPSLongitude, "Longitude", o => ((GPSData)o).LonDegrees.ToString("F06")),
                new Column(SK_GPSAltitude, "Altitude (m)", o => Raw(((GPSData)o).Altitude, ((GPSData)o).AltitudeDirection).ToString("F03")),
                new Column(SK_GPSVelocity, "Velocity (km/h)", o => Raw(((GPSData)o).Speed, 0).ToString("F03")),
                new Column(SK_GPSBearing, "Bearing (deg)", o => Raw(((GPSData)o).Bearing, 0).ToString("F01")),
                new Column(SK_GPSDate, "Date", o => { GPSData g = (GPSData)o; return g.Month + "/" + g.Day + "/" + g.Year; }),
                new Column(SK_GPSTime, "Time", o => { GPSData g = (GPSData)o; return g.Hour.ToString("D02") + ":" + g.Minute.ToString("D02") + ":" + g.Second.ToString("D02"); }),
                new Column(SK_GPSSatellites, "Tracked,Visible", o => ((GPSData)o).TrkSats + "," + ((GPSData)o).VisSats),
                new Column(SK_GPSLock, "Lock", o => ((GPSData)o).Lock3D ? "3D" : ((GPSData)o).Lock2D ? "2D" : "None"),
            };
        }

        // A spectrum row is one bin: the record and the bin's index in it.
        private static List<Column> SpectrumColumns()
        {
            // Each row is one bin, and its frequency is (FirstBin + index * Stride) * 0.05 MHz.
            // For example, FirstBin 48000, Stride 2 and index 3 give 48006 * 0.05 = 2400.30.
            return new List<Column> {
                new Column(SK_SpecFrequency, "Frequency (MHz)", o => { var b = (Tuple<SpectrumData, int>)o; return ((b.Item1.FirstBin + (uint)b.Item2 * b.Item1.Stride) * 0.05).ToString("F02"); }),
                new Column(SK_SpecRssi, "RSSI (dBm)", o => { var b = (Tuple<SpectrumData, int>)o; return b.Item1.rssi[b.Item2].ToString(); }),
                new Column(SK_SpecRefLevel, "Ref Level (dBm)", o => ((Tuple<SpectrumData, int>)o).Item1.RefLevel.ToString()),
                new Column(SK_SpecResBW, "Res BW (kHz)", o => ((Tuple<SpectrumData, int>)o).Item1.GetResBW().ToString()),
            };
        }

        private static List<Column> LteColumns()
        {
            // The RSSI, RSRP and RSRQ cells each build a new LteItem from the record, once per
            // cell.
            return new List<Column> {
                new Column(SK_LTEFrequency, "Frequency (MHz)", o => ((LteData)o).CurrentFrequency.ToString("F02")),
                new Column(SK_LTEBaseId, "Cell ID", o => ((LteData)o).ID.ToString()),
                new Column(SK_LTEGroup, "Group", o => ((LteData)o).Group.ToString()),
                new Column(SK_LTESector, "Sector", o => ((LteData)o).Sector.ToString()),
                new Column(SK_LTEType, "Type", o => ((LteData)o).MultiplexType == LteData.MT_FDD ? "FDD" : "TDD"),
                new Column(SK_LTERssi, "RSSI (dB)", o => new LteItem((LteData)o).rssi.ToString("F1")),
                new Column(SK_LTERsrp, "RSRP (dB)", o => new LteItem((LteData)o).rssp.ToString("F1")),
                new Column(SK_LTERsrq, "RSRQ (dB)", o => new LteItem((LteData)o).rsrq.ToString("F1")),
                new Column(SK_LTEPcinr, "PCINR (dB)", o => LteItem.ToDb(((LteData)o).SS_Corr).ToString("F1")),
            };
        }

        /// <summary>
        /// With a null record it writes the chosen columns' names, which gives the header. With a
        /// record it writes each chosen column's value, in the same order.
        /// </summary>
        private static string Row(List<Column> columns, object record)
        {
            List<string> cells = new List<string>();
            foreach (Column c in columns)
                if (c.Chosen)
                    cells.Add(record == null ? c.Name : c.Value(record));
            return string.Join(",", cells.ToArray());
        }

        /// <summary>
        /// Appends 64 cells, tap(0) to tap(63), after the prefix. With the prefix "Frequency
        /// (MHz),Cell ID" the header has 66 cells, as does each LTE multipath or spectrum row.
        /// </summary>
        private static string Taps(string prefix, Func<int, string> tap)
        {
            string s = prefix;
            for (int i = 0; i < 64; i++)
                s += "," + tap(i);
            return s;
        }

        /// <summary>
        /// Writes the table, its numbers and dates in the invariant culture whatever the user's
        /// number format, and returns the number of rows under its header.
        /// </summary>
        public static int Process(string logFile, string csvFile)
        {
            // Under the invariant culture, formats such as F02 write a point as the decimal mark,
            // so a user culture with comma decimals cannot split a number into two cells. The
            // finally block puts the user's culture back even when Write throws.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { return Write(logFile, csvFile); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        private static int Write(string logFile, string csvFile)
        {
            int rows = 0;
            double frequency = 0;
            // Built once per call, so the SK_ toggles are read at this moment.
            List<Column> columns = DataType == DT_GPS ? GpsColumns() : DataType == DT_SPECTRUM ? SpectrumColumns() : LteColumns();
            // One SpectrumData is reused for every spectrum record, and each Load overwrites its
            // fields.
            SpectrumData sd = new SpectrumData();

            using (BinaryReader log = new BinaryReader(File.OpenRead(logFile)))
            using (StreamWriter csv = new StreamWriter(csvFile))
            {
                // LTE multipath and spectrum rows are fixed-width tap rows, so their header comes
                // from Taps instead of the column list.
                if (DataType == DT_LTE && LteDataType != 0)
                    csv.WriteLine(Taps("Frequency (MHz),Cell ID", i => (LteDataType == 1 ? "CIR " : "Spectrum ") + i));
                else
                    csv.WriteLine(Row(columns, null));

                // A record needs at least its 3-byte header: 1 id byte, then 2 length bytes read
                // little-endian. Fewer trailing bytes end the loop.
                while (log.BaseStream.Position + 3 <= log.BaseStream.Length)
                {
                    byte id = log.ReadByte();
                    ushort length = log.ReadUInt16();
                    byte[] data = log.ReadBytes(length);
                    // ReadBytes returns fewer bytes at end of file, so a record cut short ends the
                    // table instead of being parsed.
                    if (data.Length < length)
                        break;

                    // Frequency-change records are tracked whatever the data type. The 4-byte
                    // value counts 0.05 MHz steps, so 52000 becomes 2600.00 MHz. That frequency
                    // stamps each following LTE record until the next change, and it stays 0
                    // before the first one.
                    if (id == DorvoNia.rspLteFrequencyChanged && length >= 4)
                        frequency = BitConverter.ToUInt32(data, 0) * 0.05;
                    else if (id == DorvoNia.rspGPSData && DataType == DT_GPS)
                    {
                        GPSData gd = new GPSData();
                        gd.Load(data, length);
                        csv.WriteLine(Row(columns, gd));
                        rows++;
                    }
                    else if (id == DorvoNia.rspSpectrumData && DataType == DT_SPECTRUM)
                    {
                        // Each bin of the record becomes one row, and rows counts every bin.
                        sd.Load(data, length);
                        for (int i = 0; i < sd.Length; i++, rows++)
                            csv.WriteLine(Row(columns, Tuple.Create(sd, i)));
                    }
                    else if (id == DorvoNia.rspLteData && DataType == DT_LTE)
                    {
                        LteData ld = new LteData();
                        ld.Load(data, length);
                        ld.CurrentFrequency = frequency;
                        string prefix = frequency.ToString("F02") + "," + ld.ID;
                        string line = null;
                        // An LTE record becomes a row only if it carries the part LteDataType asks
                        // for. Other records are skipped and not counted.
                        if (LteDataType == 0 && ld.BasicInfoLoaded)
                            line = Row(columns, ld);
                        else if (LteDataType == 1 && ld.MultipathLoaded)
                            line = Taps(prefix, i => ld.Mp[i].Magnitude().ToString("F1"));
                        else if (LteDataType == 2 && ld.SpectrumLoaded)
                            line = Taps(prefix, i => ld.Spec[i].ToString());
                        // rows counts only the lines written under the header.
                        if (line != null)
                        {
                            csv.WriteLine(line);
                            rows++;
                        }
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// The chosen columns' names, as the header row has them.
        /// </summary>
        public static string Chosen(int dataType)
        {
            // For tap rows the summary names the three groups rather than listing all 66 cells.
            if (dataType == DT_LTE && LteDataType != 0)
                return LteDataType == 1 ? "Frequency, Cell ID, 64 CIR magnitudes" : "Frequency, Cell ID, 64 spectrum values";
            // Gives the header row with ", " between names, so "Tracked,Visible" shows as two
            // names.
            return Row(dataType == DT_GPS ? GpsColumns() : dataType == DT_SPECTRUM ? SpectrumColumns() : LteColumns(), null).Replace(",", ", ");
        }
    }
}
