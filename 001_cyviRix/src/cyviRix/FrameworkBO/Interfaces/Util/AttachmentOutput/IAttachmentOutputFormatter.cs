/*
 * Declares a disposable formatter over an attachment. It adds disclosure headers, with or without
 * footers, and exposes its text control or PDFDoc through Try methods that report success as a
 * bool. It can also remove empty pages, clear interactive fields and save the result as bytes for
 * printing.
 */
using foxit.pdf;
using FrameworkBO.FormattingTemplates;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Util.AttachmentOutput
{
    public interface IAttachmentOutputFormatter : IDisposable
    {
        void AddDisclosureHeaderAndFooter();

        void AddDisclosureHeaderOnly();

        bool TryGetControl(out ITextControl control);

        bool TryGetControl<T>(out T control)
            where T : class, ITextControl;

        bool TryGetDoc(out PDFDoc doc);

        byte[] SaveForPrint();

        void RemoveEmptyPages();

        void ClearInteractiveFields();
    }
}
