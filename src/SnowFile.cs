/*
 * Binary serializer on SnowMemoryStream. Each Write method appends fixed-size BitConverter bytes
 * or a zero-terminated UTF-8 string, and the matching Read method consumes the same layout. Values
 * must therefore be read back in the same order and with the same types they were written.
 */
using System;
using System.Drawing;
using System.Text;

namespace Snow
{
    /// <summary>
    /// 图元存档：颜色 4 字节 ARGB，字符串为 UTF-8 加结尾 0，数值按小端序存放。
    /// </summary>
    public class SnowFile : SnowMemoryStream
    {
        public SnowFile()
        {
        }

        /// <summary>
        /// Reads saved bytes back.
        /// </summary>
        public SnowFile(byte[] bs) : base(bs)
        {
        }

        void WriteBytes(byte[] bs)
        {
            this.Write(bs, 0, bs.Length);
        }

        byte[] ReadBytes(int n)
        {
            byte[] bs = new byte[n];
            this.Read(bs, 0, n);
            return bs;
        }

        public void WriteColor(Color c)
        {
            WriteBytes(BitConverter.GetBytes(c.ToArgb()));
        }

        public Color ReadColor()
        {
            // The ARGB round trip keeps all four channels but not a named colour's identity, so
            // Color.Red read back is not Equal to Color.Red.
            return Color.FromArgb(BitConverter.ToInt32(ReadBytes(4), 0));
        }

        /// <summary>
        /// Null is written as "".
        /// </summary>
        public void WriteString(string s)
        {
            WriteBytes(Encoding.UTF8.GetBytes(s ?? ""));
            this.WriteByte(0);
        }

        public string ReadString()
        {
            // Takes the byte count from Find0 and decodes that many bytes. ReadByte then consumes
            // the zero that WriteString appended.
            string s = Encoding.UTF8.GetString(ReadBytes(this.Find0()));
            this.ReadByte();
            return s;
        }

        public void WritePoint3d(Point3d p)
        {
            WriteDouble(p.X);
            WriteDouble(p.Y);
            WriteDouble(p.Z);
        }

        public Point3d ReadPoint3d()
        {
            double x = ReadDouble(), y = ReadDouble();
            // Reads in X, Y, Z order, matching the order WritePoint3d writes them.
            return new Point3d(x, y, ReadDouble());
        }

        public void WriteDouble(double d)
        {
            WriteBytes(BitConverter.GetBytes(d));
        }

        public double ReadDouble()
        {
            return BitConverter.ToDouble(ReadBytes(8), 0);
        }

        public void WriteInt16(short v)
        {
            WriteBytes(BitConverter.GetBytes(v));
        }

        public short ReadInt16()
        {
            return BitConverter.ToInt16(ReadBytes(2), 0);
        }
    }
}
