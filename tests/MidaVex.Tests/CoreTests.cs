/*
 * Checks the byte writer Toolbox.ToBytes against BitConverter at odd offsets, and checks that the
 * Save and Restore settings store round-trips a value and returns the default for an absent name.
 */
using System;
using DorvoNia;
using Xunit;

namespace MidaVex.Tests
{
    public class CoreTests
    {
        [Fact]
        public void ToBytesWritesWhatBitConverterReads()
        {
            byte[] b = new byte[10];
            Toolbox.ToBytes((short)-2, ref b, 1);
            Toolbox.ToBytes((ushort)0xBEEF, ref b, 3);
            Toolbox.ToBytes(0xDEADBEEFu, ref b, 5);
            Assert.Equal(-2, BitConverter.ToInt16(b, 1));
            Assert.Equal(0xBEEF, BitConverter.ToUInt16(b, 3));
            Assert.Equal(0xDEADBEEFu, BitConverter.ToUInt32(b, 5));
            // The uint written at offset 5 fills bytes 5 to 8 only, so byte 9 keeps its zero.
            Assert.Equal(0, b[9]);
        }

        [Fact]
        public void StoredSettingsComeBackAndAbsentOnesReadAsTheDefault()
        {
            // The GUID makes the name unique, so no value stored by an earlier run can make the
            // absent names look present.
            string name = "Test_" + Guid.NewGuid().ToString("N");
            Save.Write(name, (short)-70);
            Assert.Equal((short)-70, Restore.Read(name, (short)0));
            Assert.Equal("none", Restore.Read(name + "x", "none"));
            Assert.Equal(7, Restore.Read(name + "y", 7));
        }
    }
}
