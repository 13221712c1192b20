using System.Collections.Specialized;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.AttachmentOutput
{
    /// <summary>
    /// Create a NameValueCollection with parameters similar to those sent by the Objects with AttachmentReport toolbar.  Pulled into a separate class for better reuse
    /// </summary>
    public static class AttachmentPrintParameters
    {
        /// <summary>
        /// Normal create
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="patient"></param>
        /// <param name="printedByName">Pas null becuase it is the logged in user</param>
        /// <returns></returns>
        public static NameValueCollection Create(Attachment attachment, Patient patient, string printedByName)
        {
            var printedByStr = printedByName;

            // The header text is built even when the options leave it unused. It relies on
            // attachment being non-null, while patient may be null.
            var headerParameter = CreateHeaderParameter(attachment, patient);
            // Each key is always present. When its option flag is not set, the value is an empty
            // string rather than the key being left out.
            var parameters = new NameValueCollection
            {
                {"PrintedBy", IsFooterRequired(attachment) ? printedByStr : string.Empty},
                {"Header", IsHeaderRequired(attachment) ? headerParameter : string.Empty}
            };
            // PatientUid is added only when a patient is given, so callers must handle the key
            // being absent.
            if (patient != null)
            {
                parameters.Add("PatientUid", patient.PersonUid.ToString());
            }
            return parameters;
        }

        /// <summary>
        /// Special cases where the header, when included on attachments without an attahcment object. e.g.  attachment tab without save.
        /// </summary>
        /// <param name="patient">Mandatory.  Does not use patient.PrimaryAccount.VisitDate since it might not be set.</param>
        /// <param name="visitDate">Date to print on reports.  This can be different from PrimaryAccount.VisitDate</param>
        /// <param name="printedByName">Pas null becuase it is the logged in user</param>
        /// <returns></returns>
        public static NameValueCollection CreateWithoutAttachment(Patient patient, string printedByName, NeoDate visitDate)
        {
            var printedByStr = printedByName;
            // Unlike Create, both values are always filled here, because there are no attachment
            // printing options to check.
            var headerParameter = CreateHeaderParameterForPatient(patient, visitDate);
            var parameters = new NameValueCollection { { "PrintedBy", printedByStr }, {"Header", headerParameter } };
            return parameters;
        }

        public static bool IsFooterRequired(Attachment attachment)
        {
            // Both flags must be set in PrintingOptions, so any other bits have no effect on the
            // result.
            return ((attachment.PrintingOptions & AttachmentPrintOptions.FooterRequired) == AttachmentPrintOptions.FooterRequired);
        }

        public static bool IsHeaderRequired(Attachment attachment)
        {
            return ((attachment.PrintingOptions & AttachmentPrintOptions.HeaderRequired) == AttachmentPrintOptions.HeaderRequired);
        }

        private static string CreateHeaderParameter(Attachment attachment, Patient patient)
        {
            var visitDateStr = string.Empty;
            var fullName = string.Empty;
            if (patient != null)
            {
                fullName = patient.ReportCaption;
            }
            // Only the first related group entry is used. Any later entries never affect the
            // header.
            if (attachment.AttachmentGroup != null
                && attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup != null
                && attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup.Count > 0)
            {
                if (attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup[0].Visit != null)
                {
                    visitDateStr = attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup[0].Visit.VisitDate.ToString("MM-dd-yyyy");
                }
                // The related person or responsible party is used only when the patient gives no
                // caption, so a patient caption always takes precedence.
                if (string.IsNullOrEmpty(fullName))
                {
                    var responsiblePartyForReport = attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup[0].AccountResponsibleParty;

                    // A related Person takes precedence over the responsible party.
                    // Person.PatientPerson is read only when it is present.
                    if (attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup[0].Person != null
                        && attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup[0].Person.PatientPerson != null)
                    {
                        fullName = attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup[0].Person.PatientPerson.ReportCaption;
                    }
                    else if (responsiblePartyForReport != null)
                    {
                        // If the responsible party has no patient person, its own caption is used
                        // instead.
                        if (responsiblePartyForReport.Person != null && responsiblePartyForReport.Person.PatientPerson != null)
                        {
                            fullName = responsiblePartyForReport.Person.PatientPerson.ReportCaption;
                        }
                        else
                        {
                            fullName = responsiblePartyForReport.ReportCaption;
                        }
                    }
                }
            }
            // When there is no name but there is a visit, the result is " Date of service
            // 03-15-2024" with a leading space.
            if (!string.IsNullOrEmpty(visitDateStr))
            {
                fullName = fullName + " Date of service " + visitDateStr;
            }
            return fullName;
        }

        private static string CreateHeaderParameterForPatient(Patient patient, NeoDate visitDate)
        {
            var headerParameter = string.Empty;
            if (patient != null)
            {
                headerParameter = patient.ReportCaption;
            }
            if (visitDate.HasValue)
            {
                // When no patient is given, the result starts with a space, e.g. " vd 03-15-2024".
                // This uses the label "vd" rather than the "Date of service" used in
                // CreateHeaderParameter.
                headerParameter = $"{headerParameter} vd {visitDate.ToString("MM-dd-yyyy")}";
            }
            return headerParameter;
        }
    }
}
