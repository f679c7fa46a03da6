/*
 * Two builder contracts for formatted text. The public one clears, appends plain text, opens
 * paragraphs and returns a string; the extended one adds length tracking, truncation and formatted
 * words.
 */
namespace Whisper.ViewModels
{
    internal interface iRichTextBuilder
    {
        void clear();
        void addPlainText(string text);
        RichTextParagraph openParagraph();
        bool anyText { get; }
        string result();
    }
    internal interface iRichTextBuilderImpl : iRichTextBuilder
    {
        int currentLength { get; }
        void paragraphOpen();
        void paragraphClose();
        void truncateToLength(int cc);
        void addWord(string text, WordFormatting wf);
    }
}
