// Stand-in for Word's interop assembly (the type library import whose namespace is Word): the COM interfaces of
// Word's object model that the document generation calls. As in the real assembly these are interfaces, and
// ApplicationClass starts Word's COM server, which isn't installed here, so creating one fails as it does on any
// machine without Word.
using System.Collections;
using System.Runtime.InteropServices;

namespace Word
{
    /// <summary>
    /// Mirrors only the parts of Word's object model that get called. The enums hold just a few of
    /// Word's values; Word's WdUnderline, for one, also has double, dotted and wavy styles. The
    /// interfaces carry only a subset of Word's members, so code compiles against them but never
    /// reaches Word.
    /// </summary>
    public enum WdFieldKind { wdFieldKindNone = 0, wdFieldKindHot = 1, wdFieldKindWarm = 2, wdFieldKindCold = 3 }

    public enum WdUnderline { wdUnderlineNone = 0, wdUnderlineSingle = 1 }

    public enum WdFindWrap { wdFindStop = 0, wdFindContinue = 1, wdFindAsk = 2 }

    public interface Application
    {
        Documents Documents { get; }
        string Version { get; }
        Selection Selection { get; }
        void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument);
    }

    /// <summary>Word's application object; constructing it starts Word's COM server, which isn't here.</summary>
    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            throw new COMException("Retrieving the COM class factory for Word.Application failed: Microsoft Word is not installed.");
        }

        public Documents Documents { get { throw NotRunning(); } }
        public string Version { get { throw NotRunning(); } }
        public Selection Selection { get { throw NotRunning(); } }
        public void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument) { throw NotRunning(); }

        private static COMException NotRunning()
        {
            return new COMException("Microsoft Word is not running.");
        }
    }

    public interface Documents : IEnumerable
    {
        Document Open(ref object fileName, ref object confirmConversions, ref object readOnly, ref object addToRecentFiles);
    }

    public interface _Document
    {
        string FullName { get; }
        Fields Fields { get; }
        Range Range(ref object start, ref object end);
        void SaveAs(ref object fileName, ref object fileFormat, ref object lockComments, ref object password, ref object addToRecentFiles,
            ref object writePassword, ref object readOnlyRecommended, ref object embedTrueTypeFonts, ref object saveNativePictureFormat,
            ref object saveFormsData, ref object saveAsAoceLetter, ref object encoding, ref object insertLineBreaks, ref object allowSubstitutions,
            ref object lineEnding, ref object addBiDiMarks);
        void Close(ref object saveChanges, ref object originalFormat, ref object routeDocument);
    }

    public interface Document : _Document
    {
    }

    public interface Fields : IEnumerable
    {
        int Count { get; }
    }

    public interface Field
    {
        bool Locked { get; set; }
        WdFieldKind Kind { get; }
        Range Result { get; }
    }

    public interface Font
    {
        int StrikeThrough { get; set; }
        WdUnderline Underline { get; set; }
        int Italic { get; set; }
    }

    public interface Range
    {
        string Text { get; set; }
        int Start { get; }
        int End { get; }
        int Bold { get; set; }
        int Italic { get; set; }
        WdUnderline Underline { get; set; }
        Font Font { get; }
        void Paste();
    }

    public interface Find
    {
        bool Forward { get; set; }
        WdFindWrap Wrap { get; set; }
        void ClearFormatting();
        bool Execute(ref object findText, ref object matchCase, ref object matchWholeWord, ref object matchWildcards, ref object matchSoundsLike,
            ref object matchAllWordForms, ref object forward, ref object wrap, ref object format, ref object replaceWith, ref object replace,
            ref object matchKashida, ref object matchDiacritics, ref object matchAlefHamza, ref object matchControl);
    }

    public interface Selection
    {
        Find Find { get; }
        Range Range { get; }
        void WholeStory();
        int Delete(ref object unit, ref object count);
    }
}
