// Stand-in for Microsoft.Office.Interop.Word: Word is a host program and is not rebuilt here.
// It holds only the types and members that ClsTransacciones.findAndReplace names, so the code compiles;
// nothing in this stand-in talks to Word.
namespace Microsoft.Office.Interop.Word
{
    public interface _Application
    {
        Selection Selection { get; }
    }

    public interface Selection
    {
        Find Find { get; }
        string Text { get; set; }
    }

    public interface Find
    {
        string Text { get; set; }
        Replacement Replacement { get; }
        void ClearFormatting();
        bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics,
            ref object MatchAlefHamza, ref object MatchControl);
    }

    public interface Replacement
    {
        string Text { get; set; }
        void ClearFormatting();
    }

    public enum WdReplace
    {
        wdReplaceAll = 2
    }
}
