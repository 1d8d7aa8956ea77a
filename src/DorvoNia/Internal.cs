/*
 * Appends one line per call to a text file, creating the file if it is absent: the header, two
 * spaces, then each of the first len bytes as two uppercase hex digits followed by a space. Also
 * holds a small record pairing a point with a colour.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DorvoNia
{
    public static class Internal
    {
        public static void WriteHex(String fn,String  hdr, byte[] b, int len)
        {
                    String s;
                    s = hdr;
                    s += "  ";

                    // len must not exceed b.Length or indexing throws; for hdr "RX", bytes 0A FF
                    // and len 2 the line is "RX  0A FF ".
                    for (int i = 0; i < len; i++)
                    {
                        s += b[i].ToString("X02");
                        s += " ";
                    }

                    using (System.IO.StreamWriter outFile = new System.IO.StreamWriter(fn,true))
                    {
                        outFile.WriteLine (s);
                    }
        }

        public static void WriteHex(String fn, String hdr,byte id, byte[] b, int len)
        {
            String s;
            s = hdr;
            s += "  ";

            // The id byte is written ahead of the payload in the same hex form.
            s += id.ToString("X02");
            s += " ";
            for (int i = 0; i < len; i++)
            {
                s += b[i].ToString("X02");
                s += " ";
            }

            using (System.IO.StreamWriter outFile = new System.IO.StreamWriter(fn, true))
            {
                outFile.WriteLine(s);
            }
        }

     }

    public class DataPoint
    {
        public Point p;
        public Color color;
        public DataPoint(int x, int y,Color c)
        {
            p.X = x;
            p.Y = y;
            color = c;
        }
    }
}
