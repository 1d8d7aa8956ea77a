using System;
using System.Collections.Generic;
using System.IO;

namespace MidaVex.Tests
{
    /// <summary>
    /// A folder for the FTDI stand-in (MIDAVEX_UNIT): records the unit sends go to from-unit,
    /// framed as on the wire; what the program sent is read back from to-unit.
    /// </summary>
    sealed class Unit : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "midavex-" + Guid.NewGuid().ToString("N"));

        public Unit()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("MIDAVEX_UNIT", Folder);
        }

        /// <summary>
        /// The frame is DLE STX, then the id and payload, then their XOR, with every 0x10 in that
        /// body doubled, then DLE ETX. For example, id 3 with payload 1 gives 10 02 03 01 02 10 03.
        /// </summary>
        public static byte[] Frame(byte id, params byte[] payload)
        {
            List<byte> body = new List<byte> { id };
            body.AddRange(payload);
            byte cs = 0;
            foreach (byte b in body) cs ^= b;
            body.Add(cs);
            List<byte> frame = new List<byte> { 0x10, 0x02 };
            foreach (byte b in body)
            {
                frame.Add(b);
                if (b == 0x10) frame.Add(0x10);
            }
            frame.Add(0x10);
            frame.Add(0x03);
            return frame.ToArray();
        }

        // The last packet of this command in what was sent, framed, with its doubled DLEs made single.
        public static byte[] LastPacket(byte[] sent, byte cmd)
        {
            // Searches backwards from the last place a three-byte header fits. If the command
            // never appears, i falls below zero and indexing throws.
            int i = sent.Length - 3;
            while (!(sent[i] == 0x10 && sent[i + 1] == 0x02 && sent[i + 2] == cmd))
                i--;
            List<byte> packet = new List<byte>();
            for (; i < sent.Length; i++)
            {
                packet.Add(sent[i]);
                // Copying runs from that packet to the end of what was sent, so any later packets
                // follow it in the result.
                if (sent[i] == 0x10 && i + 1 < sent.Length && sent[i + 1] == 0x10)
                    i++;
            }
            return packet.ToArray();
        }

        public void Send(byte id, params byte[] payload)
        {
            using (FileStream fs = new FileStream(Path.Combine(Folder, "from-unit"), FileMode.Append))
            {
                byte[] f = Frame(id, payload);
                fs.Write(f, 0, f.Length);
            }
        }

        public byte[] Received()
        {
            string p = Path.Combine(Folder, "to-unit");
            return File.Exists(p) ? File.ReadAllBytes(p) : new byte[0];
        }

        /// <summary>
        /// The cases match on the boxed type, so an uncast integer literal is an int and adds four
        /// bytes. Any other type throws with its type name.
        /// </summary>
        public static byte[] Bytes(params object[] fields)
        {
            List<byte> b = new List<byte>();
            foreach (object f in fields)
            {
                if (f is byte) b.Add((byte)f);
                else if (f is short) b.AddRange(BitConverter.GetBytes((short)f));
                else if (f is ushort) b.AddRange(BitConverter.GetBytes((ushort)f));
                else if (f is int) b.AddRange(BitConverter.GetBytes((int)f));
                else if (f is uint) b.AddRange(BitConverter.GetBytes((uint)f));
                else if (f is ulong) b.AddRange(BitConverter.GetBytes((ulong)f));
                else if (f is double) b.AddRange(BitConverter.GetBytes((double)f));
                else if (f is string) b.AddRange(System.Text.Encoding.ASCII.GetBytes((string)f));
                else throw new ArgumentException(f.GetType().Name);
            }
            return b.ToArray();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MIDAVEX_UNIT", null);
            // An IOException while deleting is ignored, so a file still open does not fail the
            // test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
