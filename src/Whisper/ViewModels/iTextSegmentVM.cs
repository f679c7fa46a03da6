/*
 * View-model contract for one text segment: it renders into WPF inlines or a rich text builder
 * under the given view preferences, and reports its owner, tooltip and window index.
 */
using System.Windows.Documents;

namespace Whisper.ViewModels
{
    internal interface iTextSegmentVM
    {
        iSegmentsCollection owner { get; }
        void makeText(InlineCollection coll, SegmentViewPrefs viewPrefs);
        string tooltip { get; }
        void appendFormatted(iRichTextBuilder rb, SegmentViewPrefs viewPrefs);
        int windowIndex { get; }
    }
}
