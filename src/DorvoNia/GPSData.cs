using System;

namespace DorvoNia
{
    /// <summary>
    /// One GPS record (id 16). Layout: latitude 8 (double, degrees), latitude sign 1 (1 south),
    /// longitude 8 (double, degrees, west negative), altitude 8, altitude direction 1 (1 below
    /// sea level), speed 8, bearing 8 (the last three raw, 2e-08 m, km/h and degrees a count),
    /// year 2, month 1, day 1, hour 1, minute 1, second 1, tracked satellites 1, visible
    /// satellites 1, lock 1 (bit 0 2D, bit 1 3D): 52 bytes.
    /// </summary>
    public class GPSData
    {
        public double LatDegrees;
        public byte LatitudeSign;
        public double LonDegrees;
        public ulong Altitude;
        public byte AltitudeDirection;
        public ulong Speed;
        public ulong Bearing;
        public ushort Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Minute;
        public byte Second;
        public byte TrkSats;
        public byte VisSats;
        public bool Lock2D;
        public bool Lock3D;

        public void Load(byte[] data, uint length)
        {
            LatDegrees = BitConverter.ToDouble(data, 0);
            LatitudeSign = data[8];
            LonDegrees = BitConverter.ToDouble(data, 9);
            Altitude = BitConverter.ToUInt64(data, 17);
            AltitudeDirection = data[25];
            Speed = BitConverter.ToUInt64(data, 26);
            Bearing = BitConverter.ToUInt64(data, 34);
            Year = BitConverter.ToUInt16(data, 42);
            Month = data[44];
            Day = data[45];
            Hour = data[46];
            Minute = data[47];
            Second = data[48];
            TrkSats = data[49];
            VisSats = data[50];
            Lock2D = (data[51] & 0x01) != 0;
            Lock3D = (data[51] & 0x02) != 0;
        }
    }
}
