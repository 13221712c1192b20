/*
 * Declares one step that maps a single TXTextControlUtil.FieldInfo into a text control and its
 * HeaderFooterCollection, using an XElement root, an ObjectContext and UI parameters.
 */
using System.Xml.Linq;
using Neo.Core;
using TXTextControl;
using cyviRix.Framework;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FormattingTemplates;

namespace cyviRix.FrameworkBO.FormattingTemplates
{
    public interface IContentFieldMapper
    {
        void MapToField(global::FrameworkBO.FormattingTemplates.ITextControl textControl, HeaderFooterCollection hfs, TXTextControlUtil.FieldInfo field, XElement eRoot, ObjectContext objectContext, TemplateInterpreter.UIParameters uiParameters);
    }

}
