/*
 * Describes one submitted form: vendor identifiers, title and name, the PDF bytes, the submission
 * time and the users to notify. PollFormSubmissionsResponse returns a list of these.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models.Forms
{
    public class FormSubmission
    {
        public SecureId Id { get; set; }
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string FormName { get; set; }
        /// <summary>
        /// Raw PDF content; it is null when no document is attached.
        /// </summary>
        public byte[] PdfData { get; set; }
        public DateTime SubmissionDate { get; set; }
        public string AddedToChartByVendorUserId { get; set; }
        /// <summary>
        /// Not initialized, so it stays null until a list is assigned.
        /// </summary>
        public System.Collections.Generic.List<string> ToVendorUserList { get; set; }
        public string VendorProviderId { get; set; }
        public string VendorDocumentTypeId { get; set; }
        public string VendorResponsibleUserId { get; set; }
    }
}
