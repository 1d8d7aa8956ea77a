// Stand-in for FTDI's D2XX driver (FTD2XX_NET) with the MidaVex LTE unit on its far side. The
// unit is a device and is not rebuilt: this plain replacement holds only the members USB.cs
// calls. The setting MIDAVEX_UNIT (an environment variable) names a folder; while it exists the
// device list holds one node, ID 0x09D60501. The file "from-unit" in that folder is what the unit
// sends, read on from where the last Read stopped; what the program writes is appended to
// "to-unit".
using System;
using System.IO;

namespace FTD2XX_NET
{
    /// <summary>
    /// Only the handle is checked here, and the baud rate and, in the next four methods, the data
    /// format, flow control and RTS state are ignored. The real driver applies these settings to
    /// the device.
    /// </summary>
    public static class FTD2XX
    {
        public enum FT_STATUS { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR }
        public enum FT_STOP_BITS : byte { FT_STOP_BITS_1 = 0, FT_STOP_BITS_2 = 2 }
        public enum FT_PARITY : byte { FT_PARITY_NONE = 0, FT_PARITY_ODD, FT_PARITY_EVEN, FT_PARITY_MARK, FT_PARITY_SPACE }
        public enum FT_FLOW_CONTROL : short { FT_FLOW_NONE = 0x0000, FT_FLOW_RTS_CTS = 0x0100 }

        public class DeviceListInfoNode
        {
            public uint ID;
            public string Description;
        }

        private const uint UNIT_ID = 0x09D60501;
        private static readonly IntPtr UnitHandle = new IntPtr(1);
        private static string openFolder;
        private static long readPosition;

        private static string Folder()
        {
            string folder = Environment.GetEnvironmentVariable("MIDAVEX_UNIT");
            return !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : null;
        }

        private static bool IsOpen(IntPtr handle)
        {
            return handle == UnitHandle && openFolder != null && Directory.Exists(openFolder);
        }

        private static FT_STATUS Status(IntPtr handle)
        {
            return IsOpen(handle) ? FT_STATUS.FT_OK : FT_STATUS.FT_INVALID_HANDLE;
        }

        public static FT_STATUS GetDeviceInfoList(out DeviceListInfoNode[] list, ref uint count)
        {
            list = Folder() == null ? new DeviceListInfoNode[0]
                : new[] { new DeviceListInfoNode { ID = UNIT_ID, Description = "MidaVex LTE" } };
            count = (uint)list.Length;
            return FT_STATUS.FT_OK;
        }

        public static FT_STATUS Open(uint index, ref IntPtr handle)
        {
            string folder = Folder();
            if (folder == null || index != 0)
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            openFolder = folder;
            readPosition = 0;
            handle = UnitHandle;
            return FT_STATUS.FT_OK;
        }

        public static FT_STATUS Close(IntPtr handle)
        {
            FT_STATUS status = Status(handle);
            openFolder = null;
            return status;
        }

        public static FT_STATUS SetBaudRate(IntPtr handle, uint baud) { return Status(handle); }

        public static FT_STATUS SetDataCharacteristics(IntPtr handle, byte wordLength, byte stopBits, byte parity) { return Status(handle); }

        public static FT_STATUS SetFlowControl(IntPtr handle, short flowControl, byte xon, byte xoff) { return Status(handle); }

        public static FT_STATUS SetRts(IntPtr handle) { return Status(handle); }

        public static FT_STATUS ClrRts(IntPtr handle) { return Status(handle); }

        public static FT_STATUS GetStatus(IntPtr handle, ref uint rxBytes, ref uint txBytes, ref uint eventType)
        {
            rxBytes = txBytes = eventType = 0;
            if (!IsOpen(handle))
                return FT_STATUS.FT_INVALID_HANDLE;
            FileInfo input = new FileInfo(Path.Combine(openFolder, "from-unit"));
            if (input.Exists && input.Length > readPosition)
                rxBytes = (uint)Math.Min(input.Length - readPosition, uint.MaxValue);
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// This returns at once with whatever from-unit holds past the last read, which may be
        /// nothing. The real FT_Read waits for count bytes or until its read timeout passes.
        /// </summary>
        public static FT_STATUS Read(IntPtr handle, byte[] buffer, uint count, out uint read)
        {
            read = 0;
            if (!IsOpen(handle))
                return FT_STATUS.FT_INVALID_HANDLE;
            string path = Path.Combine(openFolder, "from-unit");
            if (!File.Exists(path))
                return FT_STATUS.FT_OK;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Position = Math.Min(readPosition, fs.Length);
                read = (uint)fs.Read(buffer, 0, (int)Math.Min(count, (uint)buffer.Length));
                readPosition = fs.Position;
            }
            return FT_STATUS.FT_OK;
        }

        public static FT_STATUS Write(IntPtr handle, byte[] buffer, uint length, out uint written)
        {
            written = 0;
            if (!IsOpen(handle))
                return FT_STATUS.FT_INVALID_HANDLE;
            using (FileStream fs = new FileStream(Path.Combine(openFolder, "to-unit"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                fs.Write(buffer, 0, (int)length);
            written = length;
            return FT_STATUS.FT_OK;
        }
    }
}
