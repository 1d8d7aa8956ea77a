/*
 * Holds battery state in static fields. Writing Flags decodes two bits into Accurate and ExtPower,
 * and writing Percent clamps the value and derives Low from it and ExtPower. Set Flags before
 * Percent so Low uses the current power source. LoadSupplyVoltage scales a raw reading into
 * SupplyVoltage.
 */
#pragma warning disable 108, 114

using System;

namespace BumbleBee_Toughbook
{
    public static class Battery
    {
        public static bool Accurate = false;
        public static bool ExtPower = true;
        public static bool Low = false;

        private static byte flags;
        private static ushort LowCount = 0;
        private static ushort percent = 0;
        private static ushort battery_voltage;
        private static ushort supply_voltage;

        public static byte Flags
        {
            get { return flags; }

            set
            {
                flags = value;

                // A set 0x2 bit marks the reading inaccurate, so Accurate is its inverse.
                if ((flags & 0x2) != 0)
                {
                    Accurate = false;
                }
                else
                {
                    Accurate = true;
                }

                // A set 0x4 bit means external power is present. This value later gates Low in the
                // Percent setter.
                if ((flags & 0x4) != 0)
                {
                    ExtPower = true;
                }
                else
                {
                    ExtPower = false;
                }
            }
        }

        public static ushort Percent
        {
            get 
            { 
                return percent; 
            }

            set
            {
                // Cannot exceed 100
                percent = Math.Min(value, (ushort)100);

                // Only an empty reading on battery power counts as low. For example, 0 with
                // ExtPower false sets Low, while 0 with external power clears it.
                if ((percent < 1) == true && (ExtPower == false))
                {
                    Low = true;
                }
                else
                {
                    Low = false;
                }
            }
        }

        public static ushort BatteryVoltage
        {
            get { return battery_voltage; }

            set { battery_voltage = value; }
        }

        public static ushort SupplyVoltage
        {
            get { return supply_voltage; }

            set { supply_voltage = value; }
        }

        public static void LoadSupplyVoltage(ushort raw)
        {
            // The product is computed in uint so the multiply does not wrap. For example, raw 512
            // gives 512 * 23000 / 1024 = 11500.
            BumbleBee_Toughbook.Battery.SupplyVoltage = (ushort)(((uint)raw * 23000 / 1024));
        }

        /// <summary>
        /// Allows for "0" to take multiple executions to trigger the Low State. This prevents spurious low battery warnings
        /// which can be caused by the battery being sucked down during motor pulses.
        /// </summary>
        /// <param name="hit">low hit</param>
        private static void LowHit(bool hit)
        {
            if (hit == true)
            {
                // With the count starting at 0, the first five hits only count up to 5 and keep
                // Low false. The sixth consecutive hit sets Low.
                if (Battery.LowCount < 5)
                {
                    Battery.LowCount++;
                    Low = false;
                }
                else
                {
                    Low = true;
                }
            }
            else
            {
                // Any non-hit resets the count, so only an unbroken run of hits raises Low.
                Low = false;
                Battery.LowCount = 0;
            }
        }
    }
}
