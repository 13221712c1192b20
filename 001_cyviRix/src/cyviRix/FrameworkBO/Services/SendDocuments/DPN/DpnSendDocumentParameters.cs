/*
 * Holds send-document settings read from an order action XML document. Parse visits each child
 * element of every OrderAction element, takes its unescaped text when it is non-empty, and sets
 * the matching property. Uid values become Guids and the recipient type text becomes a
 * RecipientTypes value. Every setter except PatientReferralUid is private, so Parse is the only
 * way to fill the rest from outside. The recipient Guid reads as Guid.Empty until a recipient type
 * other than None has been parsed.
 */
using System;
using System.Xml;

using cyviRix.Framework.Context;
using RecipientTypes = cyviRix.Prm.BusinessObject.RecordDisclosureAuditBase.RecipientTypes;
using cyviRix.Framework.Xml;

namespace cyviRix.FrameworkBO.Services.SendDocuments.DPN
{
    using Prm = global::cyviRix.Prm.BusinessObject;

    public class DpnSendDocumentParameters
    {
        /// <summary>
        /// Keeps the parsed recipient Guid even while the type is None. Element order therefore
        /// does not matter: a Uid parsed before the type element becomes visible once a known type
        /// arrives.
        /// </summary>
        private Guid recipientUid;

        public DpnSendDocumentParameters()
        {
            // Starting at None makes RecipientUid read as Guid.Empty until
            // SendDocumentRecipientType maps to a known type.
            this.RecipientType = RecipientTypes.None;
        }

        public Guid DisclosureReasonUid { get; private set; }

        public Guid FaxCoverSheetUid { get; private set; }

        public Guid PatientReferralUid { get; set; }

        public Guid VisitUid { get; private set; }

        public string FaxNumber { get; private set; }

        public string Message { get; private set; }

        public RecipientTypes RecipientType { get; private set; }

        public Guid RecipientUid
        {
            get
            {
                // For example, if the document carries a recipient Uid but an unrecognised type
                // string, the type stays None and this returns Guid.Empty.
                return RecipientType == RecipientTypes.None ? Guid.Empty : recipientUid;
            }
            private set
            {
                recipientUid = value;
            }
        }

        public Guid SendingProviderUid { get; private set; }

        public string Subject { get; private set; }

        public void Parse(XmlDocument document)
        {
            // A null document leaves every property at its default: Empty Guids, null strings and
            // type None.
            if (document == null) { return; }
            // Matches child elements of any OrderAction anywhere in the document. If an element
            // name repeats, the last one visited overwrites the earlier value.
            XmlNodeList rootNodes = document.SelectNodes("//OrderAction/*");
            if (rootNodes == null) { return; }
            foreach(XmlNode element in rootNodes)
            {
                // Elements without a direct text node, such as empty ones or ones holding only
                // child elements, are skipped.
                if (element.SelectSingleNode("./text()") != null)
                {
                    string rawValue = XmlLib.ValueOf(element);
                    string value = XmlLib.Unescape(rawValue);
                    // Text that is empty after unescaping is skipped too, so it never clears a
                    // value that was already set.
                    if (!string.IsNullOrEmpty(value))
                    {
                        switch (element.Name)
                        {
                            case "SendDocumentRecipientUid":
                                // The Guid constructor throws FormatException on malformed text,
                                // and that exception leaves Parse with the properties set so far
                                // kept.
                                this.RecipientUid = new Guid(value);
                                break;
                            case "DisclosureReasonUid":
                                this.DisclosureReasonUid = new Guid(value);
                                break;
                            case "FaxNumber":
                                this.FaxNumber = value;
                                break;
                            case "FaxCoverSheetUid":
                                this.FaxCoverSheetUid = new Guid(value);
                                break;
                            case "Subject":
                                this.Subject = value;
                                break;
                            case "Message":
                                this.Message = value;
                                break;
                            case "SendDocumentRecipientType":
                                // Unmatched type text gives None, which in turn hides
                                // RecipientUid.
                                RecipientType = ConvertListFindTableIdToRecipientType(value);
                                break;
                            case "SendDocumentSendingProviderUid":
                                SendingProviderUid = new Guid(value);
                                break;
                            case "VisitUid":
                                VisitUid = new Guid(value);
                                break;
                            // Element names not listed here are ignored.
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the XML value from MultiSelectFindControl.ListFindAndType to the appropriate recipient type.
        /// </summary>
        /// <param name="id">Converts an incoming string from MultiSelectFindControl.ListFindAndType</param>
        /// <returns>The appropriate RecipientType enum value.</returns>
        private RecipientTypes ConvertListFindTableIdToRecipientType(string id)
        {
            // Matching is exact and case-sensitive on the full type name. For example,
            // "cyviRix.Prm.BusinessObject.ListServiceSite" maps to ServiceSite and any other text
            // maps to None.
            switch (id)
            {
                case "cyviRix.Prm.BusinessObject.MedicalServicesProvider":
                    return RecipientTypes.MedicalServicesProvider;
                case "cyviRix.Prm.BusinessObject.Provider":
                    return RecipientTypes.Provider;
                case "cyviRix.Prm.BusinessObject.ListServiceSite":
                    return RecipientTypes.ServiceSite;
                case "cyviRix.Prm.BusinessObject.Patient":
                    return RecipientTypes.Patient;
                default:
                    return RecipientTypes.None;
            }
        }
    }
}
