using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;

namespace DradaFen
{
    internal partial class WordReportFormatter
    {
        /// <summary>
        /// Fills every placeholder link of the document; prefix is the XPath that the relative
        /// links of its template are resolved against. The links are listed before the first is
        /// filled: Insertion and Settings paste other documents into this one, and their links are
        /// already filled or belong to another template.
        /// </summary>
        private void _ProcessHyperlinks(Microsoft.Office.Interop.Word.Document doc, string prefix)
        {
            _LogMessages(LogEntryType.Enter, "_ProcessHyperlinks", prefix);
            var hyperlinks = new List<Microsoft.Office.Interop.Word.Hyperlink>();
            foreach (Microsoft.Office.Interop.Word.Hyperlink hyperlink in doc.Hyperlinks) hyperlinks.Add(hyperlink);
            foreach (var hyperlink in hyperlinks) _ParseHyperlink(doc, hyperlink, prefix);
            _LogMessages(LogEntryType.Exit, "_ProcessHyperlinks");
        }
        /// <summary>
        /// A filled link still carries its placeholder address, and Insertion and Settings links
        /// hold what was pasted into them, so the placeholder links are removed and their text
        /// stays. Other hyperlinks are kept.
        /// </summary>
        private void _PostProcessHyperlinks(Microsoft.Office.Interop.Word.Document doc)
        {
            _LogMessages(LogEntryType.Enter, "_PostProcessHyperlinks");
            var hyperlinks = new List<Microsoft.Office.Interop.Word.Hyperlink>();
            foreach (Microsoft.Office.Interop.Word.Hyperlink hyperlink in doc.Hyperlinks) hyperlinks.Add(hyperlink);
            foreach (var hyperlink in hyperlinks)
            {
                try
                {
                    string line = WebUtility.UrlDecode(hyperlink.Address ?? string.Empty).Replace("mailto:", "").Trim();
                    if (line.StartsWith("#") || line.StartsWith("$")) hyperlink.Delete();
                }
                catch (Exception ex)
                {
                    _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
                }
            }
            _LogMessages(LogEntryType.Exit, "_PostProcessHyperlinks");
        }
        /// <summary>
        /// Quits Word without saving what is still open and releases it; the next report starts a
        /// new instance.
        /// </summary>
        private void _WordQuit()
        {
            _LogMessages(LogEntryType.Enter, "_WordQuit");
            if (_appWord != null)
            {
                try
                {
                    object saveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                    object originalFormat = Microsoft.Office.Interop.Word.WdOriginalFormat.wdOriginalDocumentFormat;
                    object routeDocument = false;
                    _appWord.Quit(ref saveChanges, ref originalFormat, ref routeDocument);
                    if (Marshal.IsComObject(_appWord)) Marshal.ReleaseComObject(_appWord);
                }
                catch (Exception ex)
                {
                    _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
                }
                _appWord = null;
            }
            _LogMessages(LogEntryType.Exit, "_WordQuit");
        }
    }
}
