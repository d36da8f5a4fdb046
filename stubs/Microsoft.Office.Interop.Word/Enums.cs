// Stand-in for Microsoft.Office.Interop.Word (the Word host) and the Office type library's
// Microsoft.Office.Core that it uses: only the enum members that WordReportFormatter names.
namespace Microsoft.Office.Interop.Word
{
    public enum WdOpenFormat { wdOpenFormatAuto }
    public enum WdDocumentDirection { wdLeftToRight }
    public enum WdNewDocumentType { wdNewBlankDocument }
    public enum WdSaveOptions { wdDoNotSaveChanges }
    public enum WdOriginalFormat { wdOriginalDocumentFormat }
    public enum WdSaveFormat { wdFormatDocument }
    public enum WdLineEndingType { wdCRLF }
    public enum WdCollapseDirection { wdCollapseEnd }
    public enum WdDefaultTableBehavior { wdWord8TableBehavior }
    public enum WdAutoFitBehavior { wdAutoFitContent }
    public enum WdPreferredWidthType { wdPreferredWidthPercent }
    public enum WdCellVerticalAlignment { wdCellAlignVerticalCenter }
    public enum WdParagraphAlignment { wdAlignParagraphCenter }
}

namespace Microsoft.Office.Core
{
    public enum MsoEncoding { msoEncodingAutoDetect, msoEncodingCyrillic }
}
