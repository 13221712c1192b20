using System;
using cyviRix.Framework.Interfaces;
using FrameworkBO.FormattingTemplates;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// The template interpreter as the server runs it: templates are filled in the server's text control.
    /// </summary>
    public class ServerTemplateInterpreter : TemplateInterpreter
    {
        public string InterpretToHTML(IDBContext dbContext, Guid uid, Guid templateUid)
        {
            return InterpretToHTML<PrmServerTextControl>(dbContext, uid, templateUid);
        }

        public byte[] IntreptToPDF(IDBContext dbContext, Guid uid, Guid templateUid)
        {
            return InterpretToPDF<PrmServerTextControl>(dbContext, uid, templateUid);
        }
    }
}
