/*
 * These methods copy an XmlReader's current node into a memory or file stream through an
 * XmlWriter, and can reopen a memory copy as a fresh reader positioned on content. Character
 * checking is off on both ends.
 */
using System;
using System.IO;
using System.Xml;

namespace CalvaZa.Threading.PipePool
{
    public static class XmlExtensions
    {
        static readonly XmlReaderSettings query_reader_settings = new XmlReaderSettings() { CloseInput = false, CheckCharacters = false };

        public static XmlReader CloneReader(this XmlReader reader)
        {
            MemoryStream ms = ToStream(reader);
            if (ms == null)
                return null;
            
            var result = XmlReader.Create(ms, query_reader_settings);
            result.MoveToContent();
            return result;
        }

        public static MemoryStream ToStream(this XmlReader reader)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                reader.CopyTo(ms);
                // Rewinding lets the new reader start at the copied data; CopyTo catches its own
                // errors, so a failed write still returns the stream here.
                ms.Position = 0;
                return ms;
            }
            catch
            {
                return null;
            }
        }
        public static FileStream ToStream(this XmlReader reader, string fileName)
        {
            // FileMode.Create overwrites an existing file, and the stream comes back open at its
            // end for the caller to dispose.
            var fs = new FileStream(fileName, FileMode.Create);
            reader.CopyTo(fs);
            return fs;
        }
        public static void CopyTo(this XmlReader reader, Stream s)
        {
            try
            {
                var settings = new XmlWriterSettings();
                settings.CheckCharacters = false;
                // This leaves the target stream open when the writer is disposed.
                settings.CloseOutput = false;
                using (var writer = XmlWriter.Create(s, settings))
                {
                    writer.WriteNode(reader, true);
                }
            }
            catch
            {
            }
        }
    }
}
