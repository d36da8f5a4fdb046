// Stand-in for Microsoft.Office.Interop.Word (the Word host), not Word itself: only the members
// that DradaFen's WordReportFormatter calls. A document is its text held in memory ('\r' ends a
// paragraph, '\a' ends a table cell), with its hyperlinks and tables as ranges over that text that
// follow every edit. A document file is that text in UTF-8 (CR LF line ends, '\a' written as a
// tab) with each hyperlink written as {HYPERLINK "address" text}: Documents.Open reads such a file,
// SaveAs writes it, and PrintOut to a file (the PDF printer) writes the same. Formatting (styles,
// widths, alignment, pagination) is taken and not kept; the clipboard is the application's own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        internal Fragment Clipboard;
        internal Document ActiveDocument;

        public Application()
        {
            Documents = new Documents(this);
        }

        public bool Visible { get; set; }
        public string ActivePrinter { get; set; }
        public Documents Documents { get; }
        public Selection Selection { get { return ActiveDocument == null ? null : ActiveDocument.Selection; } }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (var document in Documents.List.ToList()) document.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
        }
    }

    public class Documents
    {
        readonly Application _application;
        internal readonly List<Document> List = new List<Document>();

        internal Documents(Application application)
        {
            _application = application;
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            var document = _New();
            document.Read((string)FileName);
            return document;
        }

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            return _New();
        }

        Document _New()
        {
            var document = new Document(_application);
            List.Add(document);
            _application.ActiveDocument = document;
            return document;
        }

    }

    public class Document
    {
        const string LinkOpening = "{HYPERLINK \"";
        internal readonly Application Application;
        internal string Text = string.Empty;
        internal readonly List<Hyperlink> Links = new List<Hyperlink>();
        internal Selection Selection;
        readonly List<Range> _ranges = new List<Range>();

        internal Document(Application application)
        {
            Application = application;
            Selection = new Selection(new Range(this, 0, 0));
        }

        public Range Content { get { return new Range(this, 0, Text.Length); } }
        public Hyperlinks Hyperlinks { get { return new Hyperlinks(Links.OrderBy(l => l.Span.Start).ThenByDescending(l => l.Span.End).ToList()); } }
        public Window ActiveWindow { get { return new Window(this); } }
        /// <summary>The stand-in keeps no headings, so a document has no table of contents to update.</summary>
        public TablesOfContents TablesOfContents { get; } = new TablesOfContents();

        public Range Range(ref object Start, ref object End)
        {
            return new Range(this, Convert.ToInt32(Start), Convert.ToInt32(End));
        }

        public void Activate()
        {
            Application.ActiveDocument = this;
        }

        public void Select()
        {
            Selection = new Selection(Content);
        }

        public void Repaginate()
        {
        }

        /// <summary>Closes without saving: the stand-in writes a file only through SaveAs and PrintOut.</summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            Application.Documents.List.Remove(this);
            if (Application.ActiveDocument == this) Application.ActiveDocument = Application.Documents.List.LastOrDefault();
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            Write((string)FileName);
        }

        public void PrintOut(object OutputFileName = null, object PrintToFile = null)
        {
            if (Equals(PrintToFile, true)) Write((string)OutputFileName);
        }

        internal void Track(Range range)
        {
            _ranges.Add(range);
        }

        /// <summary>
        /// Replaces [start, end) with the fragment and moves every range: a position after the
        /// replaced text moves with it, one at its start stays, so text put at the start of a
        /// hyperlink goes into the hyperlink.
        /// </summary>
        internal void Replace(int start, int end, Fragment fragment)
        {
            int length = fragment.Text.Length;
            Text = Text.Substring(0, start) + fragment.Text + Text.Substring(end);
            foreach (var range in _ranges)
            {
                range.Start = _Move(range.Start, start, end, length, false);
                range.End = _Move(range.End, start, end, length, true);
            }
            foreach (var link in fragment.Links)
                Links.Add(new Hyperlink(new Range(this, start + link.Start, start + link.End), link.Address));
        }

        static int _Move(int position, int start, int end, int length, bool isEnd)
        {
            if (position <= start) return position;
            if (position >= end) return position + length - (end - start);
            return isEnd ? start + length : start;
        }

        internal Fragment Copy(int start, int end)
        {
            var fragment = new Fragment(Text.Substring(start, end - start));
            foreach (var link in Links.Where(l => l.Span.Start >= start && l.Span.End <= end))
                fragment.Links.Add(new LinkSpan(link.Span.Start - start, link.Span.End - start, link.Address));
            return fragment;
        }

        internal void Read(string fileName)
        {
            string file = File.ReadAllText(fileName).Replace("\r\n", "\r").Replace('\n', '\r');
            var text = new StringBuilder();
            var links = new List<LinkSpan>();
            var open = new Stack<LinkSpan>();
            for (int i = 0; i < file.Length; i++)
            {
                if (string.CompareOrdinal(file, i, LinkOpening, 0, LinkOpening.Length) == 0)
                {
                    int quote = file.IndexOf('"', i + LinkOpening.Length);
                    open.Push(new LinkSpan(text.Length, text.Length, file.Substring(i + LinkOpening.Length, quote - i - LinkOpening.Length)));
                    i = quote;
                    if (i + 1 < file.Length && file[i + 1] == ' ') i++;
                }
                else if (file[i] == '}' && open.Count > 0)
                {
                    var link = open.Pop();
                    links.Add(new LinkSpan(link.Start, text.Length, link.Address));
                }
                else text.Append(file[i]);
            }
            var fragment = new Fragment(text.ToString());
            fragment.Links.AddRange(links);
            Replace(0, Text.Length, fragment);
        }

        internal void Write(string fileName)
        {
            var file = new StringBuilder();
            for (int i = 0; i <= Text.Length; i++)
            {
                foreach (var link in Links.Where(l => l.Span.End == i && l.Span.Start < i).OrderByDescending(l => l.Span.Start))
                    file.Append('}');
                foreach (var link in Links.Where(l => l.Span.Start == i).OrderByDescending(l => l.Span.End))
                {
                    file.Append(LinkOpening).Append(link.Address).Append("\" ");
                    if (link.Span.End == i) file.Append('}');
                }
                if (i == Text.Length) break;
                if (Text[i] == '\r') file.Append("\r\n");
                else if (Text[i] == '\a') file.Append('\t');
                else file.Append(Text[i]);
            }
            File.WriteAllText(fileName, file.ToString(), new UTF8Encoding(false));
        }
    }

    /// <summary>Text with its hyperlinks, as copied to the clipboard or read from a file.</summary>
    internal class Fragment
    {
        public readonly string Text;
        public readonly List<LinkSpan> Links = new List<LinkSpan>();

        public Fragment(string text)
        {
            Text = text;
        }
    }

    internal class LinkSpan
    {
        public readonly int Start;
        public readonly int End;
        public readonly string Address;

        public LinkSpan(int start, int end, string address)
        {
            Start = start;
            End = end;
            Address = address;
        }
    }

    public class Window
    {
        readonly Document _document;

        internal Window(Document document)
        {
            _document = document;
        }

        public Selection Selection { get { return _document.Selection; } }
    }

    public class Selection
    {
        readonly Range _range;

        internal Selection(Range range)
        {
            _range = range;
        }

        public void Copy()
        {
            _range.Document.Application.Clipboard = _range.Document.Copy(_range.Start, _range.End);
        }

        /// <summary>
        /// A picture is put on the system clipboard before it is pasted here; the stand-in keeps
        /// text, so the picture is written as its size.
        /// </summary>
        public void Paste()
        {
            if (System.Windows.Clipboard.ContainsImage())
            {
                var image = System.Windows.Clipboard.GetImage();
                _range.Text = "[image " + image.PixelWidth + "x" + image.PixelHeight + "]";
            }
            else _range.Paste();
        }
    }
}
