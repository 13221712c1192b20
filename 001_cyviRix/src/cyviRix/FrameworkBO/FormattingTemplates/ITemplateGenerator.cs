using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Neo.Core;
using AppService.Frameworks.Validation;
using cyviRix.Framework;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FormattingTemplates;


namespace cyviRix.FrameworkBO.FormattingTemplates
{
    /// <summary>
    /// Used by both Report engine and main Dictation Engine to generate content based on a Content Template for a given Visit
    /// Different methods will be available to generate content based on the entity/identifier passed in
    /// These methods will be used by both LocalServices and Application Server 
    /// </summary>
    public interface ITemplateGenerator
    {
        /// <summary>
        /// This will use Content Template GUID to generate htm content specific to the entity/identifier passed to it
        /// </summary>
        /// <returns></returns>
        string GenerateHtmlFromTemplate(IDBContext dbContext, Guid uid, Guid templateUid);

        /// <summary>
        /// This will use Content Template Guid to generate pdf content reflecting the entity/identifier passed to it
        /// This method will also log errors in the progress log while generating pdf content
        /// </summary>
        /// <returns></returns>
        byte[] GeneratePdfFromTemplateWithErrorLogging(IDBContext dbContext, Guid uid, Guid templateUid, string userName, string errorReportNoteToSave,
            global::FrameworkBO.FormattingTemplates.TemplateInterpreter.DocumentSaveSettings documentSettings = null, NameValueCollection aofParameters = null);

        /// <summary>
        /// NOTE: If more than one uid is passed in, they must be of the same type:
        /// QUERY, VISIT, PATIENT, PROBLEM, LISTPROBLEMS or OTHER (which pretty much covers everything else, basically just not the ones mentioned above)
        /// You can technically send: visit and problem, since those are "same type", or patient and listproblems.
        /// BUT NOT: visit, patient, listproblems.
        /// 
        /// This will use Content Template Guid to generate pdf content reflecting the entity/identifier passed to it
        /// This method will also log errors in the progress log while generating pdf content
        /// </summary>
        /// <param name="dbContext">dbContext</param>
        /// <param name="uids">array of visitUid, patientUid</param>
        /// <param name="templateUid">templateUid</param>
        /// <param name="userName">userName</param>
        /// <param name="errorReportNoteToSave">errorReportNoteToSave</param>
        /// <returns>Report in Bytes</returns>
        byte[] GeneratePdfFromTemplateWithErrorLogging(IDBContext dbContext, Guid[] uids, Guid templateUid, string userName, string errorReportNoteToSave,
                NameValueCollection aofParameters = null);

        /// <summary>
        /// This will use Content Template Guid to generate pdf content reflecting the entity/identifier passed to it
        /// This method will also log errors in the progress log while generating pdf content
        /// </summary>
        /// <returns>Report in Bytes</returns>
        byte[] GeneratePdfFromTemplateWithErrorLogging(IDBContext dbContext, IList<FormattingTemplateIdentifier> documentRequests, string userName, string errorReportNoteToSave,
                NameValueCollection aofParameters = null);
   }
}
