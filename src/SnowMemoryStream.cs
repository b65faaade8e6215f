/*
 * Provides a growable in-memory byte stream with one read/write position, which can export its
 * bytes as an array, Base64 text or a file. _length marks the valid bytes and _capacity the buffer
 * size. Writes past _length extend it and grow the buffer through EnsureCapacity and the Capacity
 * setter. Reads and writes share _position, so after writing, Position must be moved back before
 * the same bytes can be read.
 */
using System;

using System.IO;

namespace Snow
{
    public class SnowMemoryStream
    {
        private byte[] _buffer;
        private int _length;
        private int _position;
        private int _capacity;

        /// <summary>
        /// A non-empty array becomes the buffer itself, without a copy, and all of it counts as
        /// data; null or empty gives an empty stream with 256 bytes of room.
        /// </summary>
        public SnowMemoryStream(byte[] bs)
        {
            if (bs == null || bs.Length == 0)
            {
                _buffer = new byte[256];
                this._length = 0;
            }
            else
            {
                _buffer = bs;
                this._length = this._buffer.Length;
            }
            this._position = 0;
            this._capacity = this._buffer.Length;
        }
        public SnowMemoryStream()
        {
            this._buffer = new byte[256];
            this._length = 0;
            this._position = 0;
            this._capacity = 256;
        }
        public int Length
        {
            get
            {
                return this._length;
            }
        }
        public int Position
        {
            get
            {
                return this._position;
            }
            // Negative values are ignored. Values past Length are kept, and a later Write extends
            // Length to cover them.
            set
            {
                if (value < 0) return;
                this._position = value;
            }
        }
        /// <summary>
        /// Counts the bytes from Position up to the next zero byte, or up to Length if there is
        /// none. The zero itself is not counted.
        /// </summary>
        protected int Find0()
        {
            int r = 0, x;
            x = this._position;
            while (x < this._length)
            {
                byte c = this._buffer[x++];
                if (c == (byte)0) break;
                r++;
            }
            return r;
        }
        /// <summary>
        /// Reallocates to exactly value bytes, keeping the first _length; values below Length or
        /// equal to the current size are ignored.
        /// </summary>
        private int Capacity
        {
            get
            {
                return this._capacity;
            }
            set
            {
                if (value < this.Length) return;
                if (value != this._capacity)
                {
                    byte[] buffer = null;
                    if (value > 0)
                    {
                        buffer = new byte[value];
                        if (this._length > 0)
                        {
                            Buffer.BlockCopy(this._buffer, 0, buffer, 0, this._length);
                        }
                        this._buffer = buffer;
                    }
                    else
                    {
                        this._buffer = null;
                    }
                    this._capacity = value;
                }
            }
        }
        /// <summary>
        /// Grows to the largest of value, 256 and twice the current capacity, capped near
        /// int.MaxValue unless value itself is larger; returns false when no growth is needed.
        /// Capacity 256 and value 300 give 512.
        /// </summary>
        private bool EnsureCapacity(int value)
        {
            int num;
            if (value < 0 || value <= this._capacity) return false;
            num = value;
            if (num < 256)
            {
                num = 256;
            }
            if (num < _capacity * 2)
            {
                num = _capacity * 2;
            }
            if ((this._capacity * 2) > 2147483590)
            {
                num = ((value > 2147483590) ? value : 2147483590);
            }
            this.Capacity = num;
            return true;
        }

        /// <summary>
        /// Copies count bytes from buffer at offset to the current position, extending length and
        /// capacity as needed, and leaves the position just after them.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            int x = this._position + count;
            if (x < 0)
            {
                return;
            }
            if (x > this._length)
            {
                if (x > this._capacity)
                {
                    this.EnsureCapacity(x);
                }
                this._length = x;
            }
            // Up to 8 bytes are copied in a loop; larger copies, and copies whose source is this
            // stream's own buffer, go through Buffer.BlockCopy.
            if (count <= 8 && buffer != this._buffer)
            {
                int i = count;
                while (--i >= 0)
                {
                    this._buffer[this._position + i] = buffer[offset + i];
                }
            }
            else
            {
                Buffer.BlockCopy(buffer, offset, this._buffer, this._position, count);
            }
            this._position = x;
        }
        /// <summary>
        /// Returns 0 for a null buffer, a negative count or a target too small; otherwise copies
        /// the bytes left, up to count. Length 10, position 7 and count 5 copy 3 bytes and return
        /// 3.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null || count < 0 || buffer.Length - offset < count)
                return 0;
            int i = this._length - this._position;
            if (i > count)
                i = count;
            if (i <= 0)
                return 0;
            if (i <= 8)
            {
                int j = i;
                while (--j >= 0)
                {
                    buffer[offset + j] = this._buffer[this._position + j];
                }
            }
            else
            {
                Buffer.BlockCopy(this._buffer, this._position, buffer, offset, i);
            }
            this._position = this._position + i;
            return i;
        }

        public int ReadByte()
        {
            int r;
            // Returns -1 at the end, so any value 0..255 is a real byte.
            if (_position >= _length) return -1;
            r = this._position;
            this._position = r + 1;
            return this._buffer[r];
        }
        /// <summary>
        /// Writing at or past the end extends Length to one past the position.
        /// </summary>
        public void WriteByte(byte value)
        {
            int x;
            if (_position >= _length)
            {
                x = this._position + 1;
                if (x >= this._capacity)
                {
                    this.EnsureCapacity(x);
                }
                this._length = x;
            }
            x = this._position;
            this._position = x + 1;
            this._buffer[x] = value;
        }

        /// <summary>
        /// Returns a new array holding only the Length valid bytes, not the internal buffer.
        /// </summary>
        public byte[] GetBuffer()
        {
            byte[] result = new byte[this._length];
            Buffer.BlockCopy(this._buffer, 0, result, 0, this._length);
            return result;
        }

        public byte[] ToArray()
        {
            byte[] buffer = new byte[this._length];
            Buffer.BlockCopy(this._buffer, 0, buffer, 0, this._length);
            return buffer;
        }

        /// <summary>
        /// Base64 of the valid bytes, or an empty string when there are none.
        /// </summary>
        public string DataString()
        {
            if (this._length == 0)
                return "";
            return Convert.ToBase64String(this._buffer, 0, this._length);
        }
        /// <summary>
        /// Turns each valid byte into one char whose code is the byte plus 21000, so one char
        /// stands for each byte.
        /// </summary>
        public string DataString2()
        {
            int i;
            System.Text.StringBuilder sb = null;
            if (this._length == 0)
                return "";
            sb = new System.Text.StringBuilder(this._length);
            i = 0;
            while (i < this._length)
            {
                sb.Append((char)(this._buffer[i] + 21000));
                i++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the valid bytes at the file stream's current position; an empty stream writes
        /// nothing.
        /// </summary>
        public void WriteTo(System.IO.FileStream stream)
        {
            if (stream == null || this._length == 0) return;

            stream.Write(this._buffer, 0, this._length);
        }

        /// <summary>
        /// Writes through the target's Write, at the target's own position, growing it as needed.
        /// </summary>
        public void WriteTo(SnowMemoryStream stream)
        {
            if (stream == null) return;

            stream.Write(this._buffer, 0, this._length);
        }

        /// <summary>
        /// Does nothing; the buffer stays usable afterwards.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Creates or overwrites the file at path with the valid bytes, closing it even when the
        /// write throws.
        /// </summary>
        public void SaveFile(string path)
        {
            FileStream stream = new FileStream(path, FileMode.Create);
            try
            {
                stream.Write(this._buffer, 0, this._length);
            }
            finally
            {
                stream.Close();
            }
        }
    }
}
