using System;
using System.Windows.Forms;

namespace BumbleBee_Toughbook
{
    public class RecordEventArgs : EventArgs
    {
        public RecordEventArgs(int id, byte[] data, uint length)
        {
            ID = id;
            Data = data;
            Length = length;
        }

        public int ID { get; private set; }
        public byte[] Data { get; private set; }
        public uint Length { get; private set; }
    }

    public delegate void RecordEventHandler(object sender, RecordEventArgs e);

    /// <summary>
    /// The link to the unit: USB for the bytes, Parser for the records. Bytes are read on a
    /// Windows Forms timer, so NewRecord is raised on the UI thread.
    /// </summary>
    public class Portal
    {
        private const int READ_INTERVAL = 50;
        private const uint READ_SIZE = 4096;

        private USB usb = new USB();
        private Timer ReadTimer;
        private bool Open = false;
        private bool Reading = false;

        public event RecordEventHandler NewRecord;

        public bool Connect()
        {
            Parser.Reset();
            Open = usb.Connect();
            if (Open)
            {
                ReadTimer = new Timer();
                ReadTimer.Interval = READ_INTERVAL;
                ReadTimer.Tick += new EventHandler(ReadTimer_Tick);
                ReadTimer.Enabled = true;
            }
            return Open;
        }

        private void ReadTimer_Tick(object sender, EventArgs e)
        {
            ReadRecords();
        }

        /// <summary>
        /// Feeds every waiting byte to the parser and raises NewRecord for each complete record,
        /// its payload without the checksum byte. A handler that shows a message box lets the
        /// timer tick again, so a second pass waits for the first.
        /// </summary>
        internal void ReadRecords()
        {
            if (Reading)
                return;
            Reading = true;
            try
            {
                byte[] buffer;
                int count;
                while (Open && (count = usb.Read(out buffer, 0, READ_SIZE)) > 0)
                {
                    for (int i = 0; i < count && Open; i++)
                    {
                        Parser.Process(buffer[i]);
                        if (Parser.RecordComplete())
                        {
                            uint length = Parser.RecordLength - 1;
                            byte[] data = new byte[length];
                            Array.Copy(Parser.RecordData, data, length);
                            int id = Parser.RecordID;
                            Parser.Reset();
                            if (NewRecord != null)
                                NewRecord(this, new RecordEventArgs(id, data, length));
                        }
                    }
                }
            }
            finally
            {
                Reading = false;
            }
        }

        /// <summary>
        /// Sends the packet (its first byte the command) as one record, with the XOR checksum
        /// appended.
        /// </summary>
        public void Write(byte[] packet, uint length)
        {
            byte[] record = new byte[length + 1];
            byte cs = 0;
            for (uint i = 0; i < length; i++)
            {
                record[i] = packet[i];
                cs ^= packet[i];
            }
            record[length] = cs;

            Parser.Format(record, length + 1);
            usb.Write(Parser.RecordOut, 0, Parser.RecordOutLength);
        }

        public void Close()
        {
            if (ReadTimer != null)
                ReadTimer.Enabled = false;
            if (Open)
                usb.Close();
            Open = false;
        }
    }
}
