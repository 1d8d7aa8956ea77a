/*
 * Keeps a binary log file of device records, each written as an id byte, a 16-bit length and the
 * payload. Setting FileName persists the name and resets the state, and RestoreState reloads that
 * name and picks up the existing file's size. SetReference must supply the device before Open,
 * which reads its serial, firmware, bands and frequency list. Open either creates a new file
 * headed by an id-0 record or appends to the existing one, then always writes a frequency-list
 * record. Close closes the writer and stream and sets the status back to closed.
 */
using System.IO;
using System.Drawing;
using DorvoNia;

namespace BumbleBee_Toughbook
{
    public static class Log
    {
        public const int LS_NONE = 0;      // Logging can not be enabled
        public const int LS_CLOSED = 1;    // File not open
        public const int LS_OPEN = 2;      // Log in progress
        public const int WM_APPEND = 0;    // Append File
        public const int WM_OVERWRITE = 1; // New File


        /// <summary>
        /// LogFile wraps fs; both are assigned only in Open and are used by Write and Close.
        /// </summary>
        private static BinaryWriter LogFile;
        private static FileStream fs;

        /// <summary>
        /// Mirrors the file length: zeroed when FileName changes, read from disk by RestoreState
        /// and refreshed after each Write.
        /// </summary>
        public static long Bytes = 0;
        public static int LogStatus = LS_NONE;
        public static int WriteMode = WM_APPEND;

        private static string _FileName = "";
        public static string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                // Choosing a file resets the byte count and marks the log closed (no file: logging
                // can not be enabled), and the name is saved for RestoreState.
                _FileName = value;
                Bytes = 0;
                LogStatus = _FileName == "" ? LS_NONE : LS_CLOSED;
                Save.Write("LogFileName", _FileName);

            }
        }
        /// <summary>
        /// Text form of the length, updated only by Write, so RestoreState leaves it unchanged.
        /// </summary>
        public static string FileSize = "0 bytes";

        private static DorvoNia.DorvoNia lte = null;
        /// <summary>
        /// Open reads all header and frequency data from this device.
        /// </summary>
        public static void SetReference(DorvoNia.DorvoNia device)
        {
            lte = device;
        }

        public static string GetStatusString()
        {
            string res = "";

            switch (LogStatus)
            {
                case LS_NONE:
                    res = "N/A";
                    break;
                case LS_CLOSED:
                    res = "CLOSED";
                    break;
                case LS_OPEN:
                    res = "LOG ON";
                    break;

                default:
                    res = "???";
                    break;
            }

            return res;
        }

        public static Color GetColor()
        {
            // Silver covers LS_NONE and any status value outside the three constants.
            Color res = Color.Silver;
            switch (LogStatus)
            {
                case LS_NONE:
                    res = Color.Silver;
                    break;
                case LS_CLOSED:
                    res = Color.Red;
                    break;
                case LS_OPEN:
                    res = Color.Lime;
                    break;
            }
            return res;
        }

        public static void RestoreState()
        {
            // Assigning through the property zeroes Bytes and re-saves the name before the
            // existing file's length is read back.
            FileName = Restore.Read("LogFileName", "");
            if (File.Exists(FileName))
            {
                FileInfo fi = new FileInfo(FileName);
                Bytes = fi.Length;
            }

        }

        public static void Open()
        {
            byte[] buffer = null;
            uint length;
            short offs;
            int i;


            if (WriteMode == WM_OVERWRITE)
            {
                fs = new FileStream(FileName, FileMode.Create);
                LogFile = new BinaryWriter(fs);

                // 34 fixed bytes plus 8 per band; with 3 bands the header is 34 + 24 = 58 bytes.
                length = 34 + (lte.Rf.CBands * 8);

                buffer = new byte[length];
                // Bytes 0–8 hold a fixed ASCII tag and byte 9 holds the value 1.
                buffer[0] = (byte)'B';
                buffer[1] = (byte)'V';
                buffer[2] = (byte)'S';
                buffer[3] = (byte)'Y';
                buffer[4] = (byte)'F';
                buffer[5] = (byte)'L';
                buffer[6] = (byte)'T';
                buffer[7] = (byte)'E';
                buffer[8] = (byte)' ';
                buffer[9] = 1;
                // Bytes 10–15 take the serial number and bytes 16–31 the firmware text, each char
                // cast to one byte.
                for (i = 0; i < 6; i++)
                    buffer[10 + i] = (byte)lte.chSerialNumber[i];

                for (i = 0; i < 16; i++)
                    buffer[16 + i] = (byte)lte.chFirmwareVersion[i];

                // The band count fills bytes 32–33, since the band table starts at 34 with a
                // 4-byte Start and a 4-byte Stop per band.
                Toolbox.ToBytes(lte.Rf.CBands, ref buffer, 32);
                offs = 34;
                for (i = 0; i < lte.Rf.CBands; i++)
                {
                    Toolbox.ToBytes(lte.Rf.CBand[i].Start, ref buffer, offs);
                    offs += 4;
                    Toolbox.ToBytes(lte.Rf.CBand[i].Stop, ref buffer, offs);
                    offs += 4;
                }

                // The header goes out as the first record of a new file, with id 0.
                Write(0, buffer, length);
            }
            else
            {
                // Append mode writes no header, so new records follow whatever the file already
                // holds.
                fs = new FileStream(FileName, FileMode.Append);
                LogFile = new BinaryWriter(fs);
            }
            // Open only once the file is; a file that cannot be opened leaves the log closed.
            LogStatus = LS_OPEN;

            // One byte for the reported list length, then 16 entries of 4 bytes each (1 + 64 =
            // 65); all 16 entries are written whatever that length is.
            buffer = new byte[65];
            offs = 0;

            buffer[offs++] = lte.ReportedFrequencyListLength;

            for (short j = 0; j < 16; j++)
            {
                Toolbox.ToBytes(lte.ReportedFrequencyList[j], ref buffer, offs);
                offs += 4;
            }

            Write(DorvoNia.DorvoNia.rspGetLteFrequency, buffer, 65);
        }

        /// <summary>
        /// BinaryWriter writes the id as one byte and the length as a little-endian ushort, so the
        /// record header takes 3 bytes before the data.
        /// </summary>
        public static void Write(byte id, byte[] data, uint bytes)
        {
            LogFile.Write(id);
            LogFile.Write((ushort)bytes);
            LogFile.Write(data, 0, (int)bytes);

            FileSize = fs.Length.ToString() + " bytes";
            Bytes = fs.Length;

        }

        public static string Name()
        {
            // Returns only the file name part, without its directory.
            FileInfo fi = new FileInfo(FileName);
            return fi.Name;
        }

        public static void Close()
        {
            LogFile.Close();
            fs.Close();
            // Returns to CLOSED rather than NONE because the file name is still set, so Open can
            // run again.
            LogStatus = LS_CLOSED;
        }


    }
}
