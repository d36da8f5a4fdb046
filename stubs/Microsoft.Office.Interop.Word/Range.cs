// Stand-in for Microsoft.Office.Interop.Word (the Word host): ranges, hyperlinks and tables over a
// document's text held in memory (see Document.cs). Formatting is taken and not kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        internal readonly Document Document;

        internal Range(Document document, int start, int end)
        {
            Document = document;
            Start = start;
            End = end;
            document.Track(this);
        }

        public int Start { get; internal set; }
        public int End { get; internal set; }
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();
        public Cells Cells { get; } = new Cells();
        public Tables Tables { get { return new Tables(this); } }

        /// <summary>The range then holds the new text.</summary>
        public string Text
        {
            get { return Document.Text.Substring(Start, End - Start); }
            set { _Put(new Fragment(value ?? string.Empty)); }
        }

        public void Collapse(ref object Direction)
        {
            if (Equals(Direction, WdCollapseDirection.wdCollapseEnd)) Start = End;
            else End = Start;
        }

        /// <summary>The range grows to hold the new text.</summary>
        public void InsertAfter(string Text)
        {
            int start = Start, end = End;
            Document.Replace(end, end, new Fragment(Text));
            Start = start;
            End = end + Text.Length;
        }

        public void InsertParagraphAfter()
        {
            InsertAfter("\r");
        }

        public void Paste()
        {
            if (Document.Application.Clipboard == null) throw new InvalidOperationException("The clipboard is empty.");
            _Put(Document.Application.Clipboard);
        }

        public void Select()
        {
            Document.Selection = new Selection(new Range(Document, Start, End));
        }

        /// <summary>
        /// Ignores the style, unlike Word, which applies it to the range.
        /// </summary>
        public void set_Style(ref object Style)
        {
        }

        void _Put(Fragment fragment)
        {
            int start = Start;
            Document.Replace(start, End, fragment);
            Start = start;
            End = start + fragment.Text.Length;
        }
    }

    public class ParagraphFormat
    {
        public int KeepWithNext { get; set; }
        public float SpaceBefore { get; set; }
        public float SpaceAfter { get; set; }
        public WdParagraphAlignment Alignment { get; set; }

        /// <summary>
        /// Does nothing in this stub, unlike Word, which removes the manual paragraph formatting.
        /// </summary>
        public void Reset()
        {
        }
    }

    public class Cells
    {
        public WdCellVerticalAlignment VerticalAlignment { get; set; }
    }

    public class Hyperlink
    {
        internal readonly Range Span;

        internal Hyperlink(Range span, string address)
        {
            Span = span;
            Address = address;
        }

        public string Address { get; }
        /// <summary>The text the hyperlink shows, as a new range each time.</summary>
        public Range Range { get { return new Range(Span.Document, Span.Start, Span.End); } }

        /// <summary>Removes the hyperlink; its text stays.</summary>
        public void Delete()
        {
            Span.Document.Links.Remove(this);
        }
    }

    public class Hyperlinks : IEnumerable
    {
        readonly List<Hyperlink> _links;

        internal Hyperlinks(List<Hyperlink> links)
        {
            _links = links;
        }

        public IEnumerator GetEnumerator()
        {
            return _links.GetEnumerator();
        }
    }

    public class Tables
    {
        readonly Range _range;

        internal Tables(Range range)
        {
            _range = range;
        }

        /// <summary>
        /// Puts a table of empty cells in place of the range; a table starts a paragraph of its
        /// own, and each row ends one.
        /// </summary>
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            // DefaultTableBehavior and AutoFitBehavior are ignored here, whereas Word applies them
            // to the new table.
            var document = Range.Document;
            int start = Range.Start;
            string text = start > 0 && document.Text[start - 1] != '\r' ? "\r" : string.Empty;
            int tableStart = start + text.Length;
            text += string.Concat(Enumerable.Repeat(new string('\a', NumColumns) + "\r", NumRows));
            document.Replace(start, Range.End, new Fragment(text));
            return new Table(new Range(document, tableStart, start + text.Length), NumColumns);
        }
    }

    public class Table
    {
        readonly int _columns;

        internal Table(Range range, int columns)
        {
            Range = range;
            _columns = columns;
            Columns = new Columns(columns);
        }

        public Range Range { get; }
        public Columns Columns { get; }
        public WdPreferredWidthType PreferredWidthType { get; set; }
        public float PreferredWidth { get; set; }

        /// <summary>
        /// Ignores the style, unlike Word, which applies it to the table.
        /// </summary>
        public void set_Style(ref object Style)
        {
        }

        /// <summary>The cell's range holds its text, up to its end-of-cell mark.</summary>
        public Cell Cell(int Row, int Column)
        {
            string text = Range.Document.Text;
            int index = (Row - 1) * _columns + Column - 1;
            int position = Range.Start;
            for (int i = 0; i < index; i++)
            {
                position = text.IndexOf('\a', position) + 1;
                if ((i + 1) % _columns == 0) position++;
            }
            // The range stops before the end-of-cell mark, unlike Word, whose cell range includes
            // that mark.
            return new Cell(new Range(Range.Document, position, text.IndexOf('\a', position)));
        }
    }

    public class Cell
    {
        internal Cell(Range range)
        {
            Range = range;
        }

        public Range Range { get; }
    }

    public class Columns
    {
        readonly Column[] _columns;

        internal Columns(int count)
        {
            _columns = Enumerable.Range(0, count).Select(i => new Column()).ToArray();
        }

        public Column this[int Index] { get { return _columns[Index - 1]; } }
    }

    public class Column
    {
        public WdPreferredWidthType PreferredWidthType { get; set; }
        public float PreferredWidth { get; set; }
    }

    public class TablesOfContents : IEnumerable
    {
        /// <summary>
        /// Nothing ever adds to this list, so it stays empty, whereas Word lists the document's
        /// tables of contents.
        /// </summary>
        readonly List<TableOfContents> _tables = new List<TableOfContents>();

        public IEnumerator GetEnumerator()
        {
            return _tables.GetEnumerator();
        }
    }

    public class TableOfContents
    {
        /// <summary>
        /// Does nothing here, unlike Word, which rebuilds the table's entries.
        /// </summary>
        public void Update()
        {
        }
    }
}
