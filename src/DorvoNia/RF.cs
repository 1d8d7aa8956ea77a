using System;

namespace DorvoNia
{
    /// <summary>
    /// The unit's bands (record 7). Layout: band count 2, then per band Start 4 and Stop 4, all
    /// in steps of 0.05 MHz.
    /// </summary>
    public class RF
    {
        private const double STEP_MHZ = 0.05;

        public uint CBands = 0;
        public BandCls[] CBand = new BandCls[0];

        public void Load(byte[] data, uint length)
        {
            uint count = BitConverter.ToUInt16(data, 0);
            CBands = Math.Min(count, (length - 2) / 8);
            CBand = new BandCls[CBands];
            for (int i = 0; i < CBands; i++)
            {
                CBand[i] = new BandCls();
                CBand[i].Start = BitConverter.ToUInt32(data, 2 + 8 * i);
                CBand[i].Stop = BitConverter.ToUInt32(data, 6 + 8 * i);
            }
        }

        public double MHz(uint step)
        {
            return step * STEP_MHZ;
        }

        public uint StepCount(double MHz)
        {
            return (uint)Math.Round(MHz / STEP_MHZ);
        }

        /// <summary>
        /// Takes the frequency as SpectrumParms.Validate passes it: a quarter of a bin number
        /// (4 steps, 0.2 MHz).
        /// </summary>
        public bool InBand(uint quarterStep)
        {
            foreach (BandCls b in CBand)
                if (quarterStep * 4 >= b.Start && quarterStep * 4 <= b.Stop)
                    return true;
            return false;
        }

        public double Normalize(double MHz, double margin)
        {
            return Normalize(MHz, margin, margin);
        }

        /// <summary>
        /// Holds the frequency inside its band (the nearest band when it is in none), at least
        /// low MHz above the band's start and high MHz below its stop.
        /// </summary>
        public double Normalize(double MHz, double low, double high)
        {
            BandCls band = null;
            double distance = double.MaxValue;
            foreach (BandCls b in CBand)
            {
                double d = Math.Max(this.MHz(b.Start) - MHz, MHz - this.MHz(b.Stop));
                if (d < distance)
                {
                    distance = d;
                    band = b;
                }
            }
            if (band == null)
                return MHz;

            double min = this.MHz(band.Start) + low;
            double max = this.MHz(band.Stop) - high;
            if (min > max)
                return (min + max) / 2;
            return Math.Min(Math.Max(MHz, min), max);
        }
    }
}
