/*
 * Patient chart contract in which every result is a CommandResult. Two methods return a document
 * string for a patient and purpose, with optional dates and an HTML switch, and two send a given
 * document to an email address.
 */
using System;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Util.PatientPortal
{
    public interface IPatientChartUtilities
    {
        /// <summary>
        /// Differs from GetCcdaDocument only by also taking a cdaSectionUid.
        /// </summary>
        CommandResult<string> GetCcdDocument(IDBContext dbContext, Guid patientId, string purpose, Guid cdaSectionUid, bool returnHtml = false, DateTime? startDate = null, DateTime? endDate = null);
        CommandResult<string> GetCcdaDocument(IDBContext dbContext, Guid patientId, string purpose, bool returnHtml = false, DateTime? startDate = null, DateTime? endDate = null);
        CommandResult SendContinuityOfCareDocumentDirectMail(IDBContext dbContext, string toEmailAddress, Guid fromPatientUid, string fromDirectMailUserPassword, string fromAddressDirectMailAddress, Guid providerUid, string subject, string message, Guid transmissionConfigurationUid, string document, bool documentIsHtml = false);
        CommandResult SendContinuityOfCareDocumentEmail(string toEmailAddress, string toName, string htmlOrXml, string subject, string message, string document);
    }
}
