using System.Collections.Specialized;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Security;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using static cyviRix.Prm.BusinessObject.ListCustomNotePrint;
using System;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Provides a WCF service interface to the CustomNotePrint service defined in the Server class.
    /// This interface defines the available callable functions.
    /// </summary>
    [WcfDependencyInjection]
    public interface ICustomChartPrintClientEndpoint
    {
        /// <summary>
        /// Prints a custom signed chart from the patient portal
        /// </summary>
        /// <param name="parms">The custom printing parameters to sue.</param>
        /// <param name="patientUid">The patient UID</param>
        /// <param name="visitUid">The visit UID</param>
        /// <param name="disclosure">Whether or not to include the disclosure.</param>
        /// <returns>The byte array PDF to display.</returns>
        byte[] PrintPatientChartFromPortal(CustomNoteParameters parms, Guid patientUid, Guid visitUid, string disclosure);
        /// <summary>
        /// Prints a custom signed chart from the client side.
        /// </summary>
        /// <param name="parms">The custom printing parameters to use.</param>
        /// <param name="patientUid">The patient UID</param>
        /// <param name="visitUid">The visit UID</param>
        /// <param name="disclosure">Whether or not to include the disclosure.</param>
        /// <returns>The byte array to display.</returns>
        byte[] PrintOneChart(CustomNoteParameters parms, Guid patientUid, Guid visitUid, string disclosure = null);
        /// <summary>
        /// Prints a chart (no cuuton patient chart) with the chart disclosure.
        /// </summary>
        /// <param name="patientUid">The patient UID.</param>
        /// <param name="visitUid">The visit UID whose chart to print.</param>
        /// <param name="parms">The custom note parameters.</param>
        /// <param name="dad">The disclosure audit data to validate.</param>
        /// <param name="auditData">The audit data to be used.</param>
        /// <param name="binaryStreamType">The type of binary stream to return, defaulted to PDF.</param>
        /// <returns>The Base64 encoded return string with HTML, RTF and PDF versions.</returns>
        ServerCustomChartPrintDtos.ReturnData PrintChart(Guid patientUid, Guid visitUid, CustomNoteParameters parms, 
                DiscloseAuditData dad, AuditData auditData, TXTextControl.BinaryStreamType binaryStreamType = TXTextControl.BinaryStreamType.AdobePDF);
        /// <summary>
        /// Prints a chart with the record disclosure.
        /// </summary>
        /// <param name="patientUid">The patient UID.</param>
        /// <param name="visitUid">The visit UID whose chart to print.</param>
        /// <param name="parms">The custom note parameters.</param>
        /// <param name="rdacd">The record disclosure audit creation data to validate.</param>
        /// <param name="auditData">The audit data to be used.</param>
        /// <param name="binaryStreamType">The type of binary stream to return, defaulted to PDF.</param>
        /// <returns>The Base64 encoded return string with HTML, RTF and PDF versions.</returns>
        ServerCustomChartPrintDtos.ReturnData PrintChartWithRecordDisclosure(Guid patientUid, Guid visitUid, CustomNoteParameters parms, RecordDisclosureAuditCreationData rdacd,
                AuditData auditData, TXTextControl.BinaryStreamType binaryStreamType = TXTextControl.BinaryStreamType.AdobePDF);

        /// <summary>
        /// Prints a chart with the record disclosure.
        /// </summary>
        /// <param name="patientUid">The patient UID.</param>
        /// <param name="visitUid">The visit UID whose chart to print.</param>
        /// <param name="parms">The custom note parameters.</param>
        /// <param name="rdacd">The record disclosure audit creation data to validate.</param>
        /// <param name="auditData">The audit data to be used.</param>
        /// <param name="zipFilePassword">Password associated with zipfile.</param>
        /// <param name="disclosureHeaderFooterParameters">Disclosure headers and footers.</param>
        /// <returns>ChartPrintingQueue guid of the record disclosure.</returns>
        Guid PrintChartWithRecordDisclosureAsync(Guid patientUid, Guid visitUid, CustomNoteParameters parms, RecordDisclosureAuditCreationData rdacd,
                AuditData auditData, string zipFilePassword, NameValueCollection disclosureHeaderFooterParameters);

        /// <summary>
        /// Delete complete chart attachment.
        /// </summary>
        /// <returns>True, if success</returns>
        bool DeleteCompleteChartAttachment(Guid attachmentUid);
        /// <summary>
        /// Called when user preview a chart and requests a disclosure added.
        /// </summary>
        /// <param name="documentData">PDF document data</param>
        /// <param name="disclosureParameters">Disclosure text parameters</param>
        /// <param name="returnType">Return of type PDF, HTML or RTF</param>
        /// <returns>Data with disclosure added</returns>
        ServerCustomChartPrintDtos.DocumentData AddDisclosureHeaderAndFooter(ServerCustomChartPrintDtos.DocumentData documentData,
                                                                                    NameValueCollection disclosureParameters,
                                                                                    ServerCustomChartPrintDtos.BinaryType returnType);

        /// <summary>
        /// Chunks file for download.
        /// </summary>
        /// <param name="attachmentUid">Attachment ID to download.</param>
        /// <param name="startIndex">Start index to use.</param>
        /// <param name="chunkSize">Size of chunk.</param>
        /// <returns>The chunked piece of the file whether zip or pdf.</returns>
        byte[] GetAttachmentChunk(Guid attachmentUid, int startIndex, int chunkSize);
    }
}
