using System;
using System.IO;
using System.Text;

namespace CalvaZa.Helper
{
    public static class HelperConstants
    {
        /// <summary>
        /// Name of the pipe on which the help server tells its address.
        /// </summary>
        public const string PipeServiceName = "CalvaZa.HelpService";
    }

    /// <summary>
    /// Strings over a stream (a pipe): each one is its length in bytes (two bytes, high byte
    /// first) followed by its UTF-16 text.
    /// </summary>
    public class StreamString
    {
        private readonly Stream _stream;
        private readonly UnicodeEncoding _encoding = new UnicodeEncoding();

        public StreamString(Stream stream)
        {
            _stream = stream;
        }

        public string ReadString()
        {
            int high = _stream.ReadByte();
            int low = _stream.ReadByte();
            if (high < 0 || low < 0)
                throw new EndOfStreamException();
            var buffer = new byte[high * 256 + low];
            int read = 0;
            while (read < buffer.Length)
            {
                int n = _stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return _encoding.GetString(buffer);
        }

        public int WriteString(string text)
        {
            byte[] buffer = _encoding.GetBytes(text);
            if (buffer.Length > ushort.MaxValue)
                throw new ArgumentException("The string is longer than a message can hold.", nameof(text));
            _stream.WriteByte((byte)(buffer.Length / 256));
            _stream.WriteByte((byte)(buffer.Length & 255));
            _stream.Write(buffer, 0, buffer.Length);
            _stream.Flush();
            return buffer.Length + 2;
        }
    }
}
