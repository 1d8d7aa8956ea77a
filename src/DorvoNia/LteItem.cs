using System;

namespace DorvoNia
{
    /// <summary>
    /// One tap of the channel impulse response.
    /// </summary>
    public class Complex
    {
        public short re;
        public short im;

        public Complex(short re, short im)
        {
            this.re = re;
            this.im = im;
        }

        public double Magnitude()
        {
            return Math.Sqrt((double)re * re + (double)im * im);
        }
    }

    /// <summary>
    /// One cell of a cell list, from its latest LTE data: the levels in dB as the lists show them
    /// (the unit reports sixteenths of a dB; RSSP and RSSI gain 10 log10(12) for the 12
    /// subcarriers of a resource block).
    /// </summary>
    public class LteItem
    {
        public ushort ID;
        public ushort Group;
        public byte Sector;
        public byte CyclicPrefix;
        public byte MultiplexType;
        public double frequency;
        public ushort FrequencyIndex;
        public double rssp;
        public double rssi;
        public double rsrq;
        public DateTime last_packet;

        public LteItem(LteData ld)
        {
            ID = ld.ID;
            Group = ld.Group;
            Sector = ld.Sector;
            CyclicPrefix = ld.ExtendedCP;
            MultiplexType = ld.MultiplexType;
            frequency = ld.CurrentFrequency;
            FrequencyIndex = ld.CurrentIndex;
            rssp = ToDb(ld.RSSP) + 10.0 * Math.Log10(12.0);
            rssi = ToDb(ld.RSSI) + 10.0 * Math.Log10(12.0);
            rsrq = ToDb(ld.RSRQ);
            last_packet = DateTime.Now;
        }

        public static double ToDb(short sixteenths)
        {
            return sixteenths / 16.0;
        }
    }

    /// <summary>
    /// The cell chosen on the single-frequency screen, as the single-parameters packet sends it.
    /// </summary>
    public static class SingleParms
    {
        public static uint Frequency;
        public static byte Sector;
        public static ushort Group;
        public static byte CyclicPrefix;
        public static byte MultiplexType;
        public static ushort Flags;
    }
}
