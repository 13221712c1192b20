/*
 * Renders a document from a formatting template applied to a root object, both identified by Guid,
 * as HTML, plain text or PDF bytes.
 */
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using cyviRix.Framework.Types;
using System;

namespace FrameworkBO.Server.DocumentGeneration.Interfaces
{
    public interface IGenerateDocumentsFromTemplate
    {
        string GenerateAsHtmlUsingTemplateInterpreter(Guid rootObjectUid, Guid ormattingTemplateUid);
        string GenerateAsTextUsingTemplateInterpreter(Guid rootObjectUid, Guid formattingTemplateUid);
        /// <summary>
        /// The PDF form also accepts DocumentSaveSettings and a NameValueCollection of extra
        /// parameters, both optional and null by default.
        /// </summary>
        byte[] GenerateAsPdfUsingTemplateInterpreter(Guid rootObjectUid, Guid formattingTemplateUid, DocumentSaveSettings documentSettings = null, System.Collections.Specialized.NameValueCollection aofParameters = null);
        /// <summary>
        /// This HTML form also takes a sequence of instance Uids, each tagged with its object type.
        /// </summary>
        string GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids(Guid rootObjectUid, Guid formattingTemplateUid, System.Collections.Generic.IEnumerable<SerializeableInstanceUidWithObjectType> instanceUids);
    }
}
