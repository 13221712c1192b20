/*
 * Declares how portal responses are consumed against superbills: a response is matched to its
 * superbill, report details and rows are created, the status is updated, and failures are recorded
 * as message claim errors. IEmedixResponse and IEmedixResponseDetail give read-only views of a
 * response and its detail lines for the claim status path.
 */
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.FrameworkBO.TransactionPortal;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IEmedixRequestResponsesService
    {
        MessageClaimError AddMessageClaimError(Superbill sb, Response response, Exception ex);

        bool ArchiveResponse (EmedixTransactionPortalConnectionMode connectionMode, long? responseId);

        Guid CalculateClaimReportStatus(string errorCode);

        /// <summary>
        /// maxTries is optional and defaults to 25 when callers omit it.
        /// </summary>
        void ConsumeAll(EmedixTransactionPortalConnectionMode connectionMode, int maxTries = 25);

        bool ConsumeResponse(Response response);

        bool ConsumeResponseForClaimStatus(IEmedixResponse response, out string message);

        bool CreateReportData(Response response, ObjectContext oc, Superbill sb);

        eReportDetails CreateReportDetails(Response response, ObjectContext oc);

        bool CreateReportRow(ObjectContext oc, eReportDetails erd, Superbill sb, ResponseDetail detail);

        bool CreateReportRows(Response response, eReportDetails erd, Superbill sb, ObjectContext oc);

        Guid GetPayerUid(string sbID, ObjectContext oc, out string payerName);

        Superbill GetSuperbill(ObjectContext oc, Response response);

        bool IsInformationResponseReviewed();

        /// <summary>
        /// Overloaded with the Guid form below: this one takes the whole Response, the other takes
        /// a status Guid directly.
        /// </summary>
        bool UpdateSuperbillStatus(Superbill sb, Response response);

        string Truncate(string original, int length);

        bool UpdateSuperbillStatus(Superbill sb, Guid sbStatusUid);
    }

    public interface IEmedixResponse
    {
        string SuperbillExternalId { get; }
        string ResponseStatus { get; }
        /// <summary>
        /// The date arrives as a string, so parsing it and handling parse failures fall to the
        /// consumer.
        /// </summary>
        string ResponseDate { get; }
        IEmedixResponseDetail[] ResponseDetails { get; }
    }

    public interface IEmedixResponseDetail
    {
        string DetailMsg { get; }
        string ErrorCode { get; }
        string ErrorComponent { get; }
        string ErrorData { get; }
        string ErrorField { get; }
        string ErrorLoop { get; }
        string ErrorSeg { get; }
        /// <summary>
        /// Both are nullable, so a detail may carry no segment index or no line number.
        /// </summary>
        int? ErrorSegIndex { get; }
        int? SegLineNbr { get; }
    }
}
