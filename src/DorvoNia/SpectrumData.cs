using System;

namespace DorvoNia
{
    /// <summary>
    /// One spectrum record (id 19). Layout, as the scan packet of SpectrumParms.CreatePacket
    /// followed by the readings: Flags 2, TriggerPower 2, TriggerDelay 2, RefLevel 2, Ranges 1,
    /// StartBin 4, NumberOfBins 4, Stride 2, Samples 2, FirstBin 4, count 2, then count RSSI
    /// values of 2 bytes in dBm. Bins are 0.05 MHz.
    /// </summary>
    public class SpectrumData
    {
        private const int HEADER = 27;
        private const double BIN_MHZ = 0.05;

        public ushort Flags;
        public short TriggerPower;
        public ushort TriggerDelay;
        public short RefLevel;
        public byte Ranges;
        public uint StartBin;
        public uint TotalBins;
        public ushort Stride = 1;
        public ushort Samples;
        public uint FirstBin;
        public uint Length;
        public short[] rssi = new short[0];
        public bool RangeChanged;
        public bool TriggerData;

        public void Load(byte[] data, uint length)
        {
            uint oldStart = StartBin, oldBins = TotalBins, oldStride = Stride;

            Flags = BitConverter.ToUInt16(data, 0);
            TriggerPower = BitConverter.ToInt16(data, 2);
            TriggerDelay = BitConverter.ToUInt16(data, 4);
            RefLevel = BitConverter.ToInt16(data, 6);
            Ranges = data[8];
            StartBin = BitConverter.ToUInt32(data, 9);
            TotalBins = BitConverter.ToUInt32(data, 13);
            Stride = Math.Max(BitConverter.ToUInt16(data, 17), (ushort)1);
            Samples = BitConverter.ToUInt16(data, 19);
            FirstBin = BitConverter.ToUInt32(data, 21);
            Length = Math.Min(BitConverter.ToUInt16(data, 25), (length - HEADER) / 2);

            rssi = new short[Length];
            for (int i = 0; i < Length; i++)
                rssi[i] = BitConverter.ToInt16(data, HEADER + 2 * i);

            RangeChanged = StartBin != oldStart || TotalBins != oldBins || Stride != oldStride;
            TriggerData = (Flags & 0x0003) != 0;
        }

        public double Center()
        {
            return (StartBin + TotalBins * Stride / 2.0) * BIN_MHZ;
        }

        public double Span()
        {
            return TotalBins * Stride * BIN_MHZ;
        }

        /// <summary>
        /// The resolution bandwidth in kHz that the sample count stands for.
        /// </summary>
        public ushort GetResBW()
        {
            return SpectrumParms.Samples_To_ResBW(Samples);
        }
    }
}
