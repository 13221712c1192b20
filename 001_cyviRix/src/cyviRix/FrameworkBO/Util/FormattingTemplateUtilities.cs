using System;
using System.Collections.Generic;
using Neo.Core;
using FrameworkBO.FormattingTemplates;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Renders a formatting template to HTML on the server.
    /// </summary>
    public static class FormattingTemplateUtilities
    {
        /// <summary>
        /// Interprets the template for the root object, with the sub objects as template data, and
        /// returns the text control's HTML.
        /// </summary>
        public static string BuildContent(ObjectContext objectContext, Guid formattingTemplateUid, Guid rootObjectUid, IEnumerable<GenericBusinessObject> subObjects)
        {
            ListFormattingTemplate formattingTemplate = new ListFormattingTemplateFactory(objectContext).FindObject(formattingTemplateUid);
            string htmlContent;
            using (var textControl = new PrmServerTextControl())
            {
                textControl.Create();
                new TemplateInterpreter().Interpret(formattingTemplate, rootObjectUid, textControl, false, objectContext, subObjects);
                textControl.Save(out htmlContent, TXTextControl.StringStreamType.HTMLFormat);
            }
            return htmlContent;
        }
    }
}
