using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using cyviRix.Framework.Types;

namespace cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces
{
    /// <summary>
    /// Renders a formatting template against a root object as HTML, text or PDF.
    /// </summary>
    public interface IGenerateDocumentsFromTemplate
    {        
        /// <summary>
        /// GenerateHtmlUsingTemplateInterpreter with given root object and formatting template
        /// </summary>
        /// <param name="rootObjectUid"></param>
        /// <param name="ormattingTemplateUid"></param>
        /// <returns></returns>
        string GenerateAsHtmlUsingTemplateInterpreter(
            Guid rootObjectUid,
            Guid ormattingTemplateUid);

        /// <summary>
        /// GenerateTextUsingTemplateInterpreter with given root object and formatting template
        /// </summary>
        /// <param name="rootObjectUid"></param>
        /// <param name="formattingTemplateUid"></param>
        string GenerateAsTextUsingTemplateInterpreter(Guid rootObjectUid, Guid formattingTemplateUid);

        /// <summary>
        /// GeneratePdfUsingTemplateInterpreter with given root object, formatting template and 
        /// </summary>
        /// <param name="rootObjectUid"></param>
        /// <param name="formattingTemplateUid"></param>
        /// <param name="documentSettings">pdf document settings</param>
        /// <param name="aofParameters">aof parameters</param>
        /// <returns></returns>
        byte[] GenerateAsPdfUsingTemplateInterpreter(Guid rootObjectUid,
            Guid formattingTemplateUid,
            DocumentSaveSettings documentSettings = null,
            NameValueCollection aofParameters = null);

        /// <summary>
        /// Method will generate html using iTag content from a provided formatting template and provided
        /// objects. If object to formatting template relationship is incorrect method will return null 
        /// or something completly unexpected.
        /// </summary>
        /// <param name="rootObjectUid">Uid of the root object, which must contains iTags with a root object</param>
        /// <param name="formattingTemplateUid">FormattingTemplateUid which will be used to find iTags with rootobject, it can be
        /// provided when there are multiple root objects.</param>
        /// <param name="instanceUids">List of instnce uids of the objects used to generate the document. It conatins both Uid and object type.</param>
        /// <returns></returns>
        string GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids(
            Guid rootObjectUid,
            Guid formattingTemplateUid,
            IEnumerable<SerializeableInstanceUidWithObjectType> instanceUids);      
    }
}
