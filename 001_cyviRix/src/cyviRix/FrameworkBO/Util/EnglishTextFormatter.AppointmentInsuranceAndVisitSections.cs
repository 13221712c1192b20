/*
 * Fills the formatter's output fields for providers, appointments, cases, pharmacy, insurance and
 * the sections of a visit note, using XML returned by content sources. GetContentSourceDocument
 * looks up ListDataFormatter records by name, calls each record's content source through
 * CallContentSource and loads the returned XML. The provider and appointment readers pass it
 * providerUid or appointmentUid, and return early when that id is Guid.Empty or the expected root
 * element is missing. The other readers take a patient or visit node that is already selected.
 * They map XML paths to field names through FormatElementFromNode, FormatCommentNode, the name,
 * address and phone helpers and the list and collection helpers. Target names come from the
 * FieldNames and UnPublishedFields enums or from a prefix joined to a fixed suffix, so a source
 * path and its target name are often the same string.
 */
using System;
using System.Collections.Generic;
using Neo.Core;
using Neo.Core.Qualifiers;
using System.Xml;
using System.Web;
using System.Xml.Linq;
using System.Linq;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using static FrameworkBO.Util.DataFormatters.ProviderContentSource;
using static FrameworkBO.Util.DataFormatters.VisitContentSource;

#region "FrameworkBO namespace"
namespace cyviRix.FrameworkBO.Util
{
    public partial class EnglishTextFormatter : SecuredSyncTask
    {
        /// <summary>
        /// Reads the "Provider Standard Data" content source for providerUid and copies its names,
        /// two addresses, phones, emails, identifiers, specialty and practice name into output
        /// fields.
        /// </summary>
        private void GetRequestedProviderInfo()
        {
            // Guid.Empty means no provider was requested, so the content source is never called
            // and no provider field is set.
            if (this.providerUid == Guid.Empty)
            {
                return;
            }

            // The selection is made from the document root. If the source returned nothing,
            // providerNode is null and no provider field is filled.
            XmlDocument providerNodes = this.GetContentSourceDocument("Provider Standard Data", this.providerUid);
            XmlNode providerNode = providerNodes.SelectSingleNode("Provider");

            if (providerNode == null)
            {
                return;
            }

            // The first argument names the source elements and the second names the output fields;
            // here both are "Provider". GetAppointmentInfo passes "AppointmentProvider" as the
            // source but "Provider" as the target.
            this.FormatNamesNodes(providerNode, "Provider", "Provider");

            this.FormatAddressNodes(providerNode, "ProviderPrimary", "ProviderPrimary");
            this.FormatAddressNodes(providerNode, "ProviderSecondary", "ProviderSecondary");

            // SelectSingleNode returns null when the provider has no ProviderPhones element, and
            // that null is passed on to FormatPhoneList unchanged.
            XmlNode providerPhones = providerNode.SelectSingleNode("ProviderPhones");
            this.FormatPhoneList(providerPhones, false, null);

            this.FormatElementFromNode(providerNode, "ProviderPrimaryEmail", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderPrimaryEmail.ToString());
            this.FormatElementFromNode(providerNode, "ProviderSecondaryEmail", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderSecondaryEmail.ToString());
            this.FormatElementFromNode(providerNode, "ProviderIdentifierNPI", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderIdentifierNPI.ToString());
            this.FormatElementFromNode(providerNode, "ProviderIdentifierUPIN", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderIdentifierUPIN.ToString());
            // The DEA value goes to an UnPublishedFields name rather than a FieldNames name, while
            // the practice name two lines down is stored under FieldNames.PracticeName without the
            // Provider prefix.
            this.FormatElementFromNode(providerNode, "ProviderDEA", UnPublishedFields.ProviderDEA.ToString());
            this.FormatElementFromNode(providerNode, "ProviderSpecialty", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderSpecialty.ToString());
            this.FormatElementFromNode(providerNode, "ProviderPracticeName", FrameworkBO.Util.EnglishTextFormatter.FieldNames.PracticeName.ToString());
        }

        /// <summary>
        /// Reads the "Appointment Standard Data" content source for appointmentUid and fills the
        /// appointment's status, type, dates, case, reason, referring provider, site and
        /// appointment provider fields.
        /// </summary>
        private void GetAppointmentInfo()
        {
            // With no appointment id, the method returns before calling the content source, and no
            // appointment, case, referral or site field is set.
            if (this.appointmentUid == Guid.Empty)
            {
                return;
            }

            XmlDocument appointmentNodes = this.GetContentSourceDocument("Appointment Standard Data", this.appointmentUid);
            XmlNode appointmentNode = appointmentNodes.SelectSingleNode("Appointment");

            if (appointmentNode == null)
            {
                return;
            }

            this.FormatElementFromNode(appointmentNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentStatus.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentStatus.ToString());
            this.FormatElementFromNode(appointmentNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentType.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentType.ToString());
            this.FormatElementFromNode(appointmentNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentAuthorizationCode.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentAuthorizationCode.ToString());
            // The "/MonthDayYearTime" step picks one child of the date element, so the field gets
            // that rendering of the date. The referring date below reads "/MonthDayYear" instead.
            this.FormatElementFromNode(appointmentNode, "AppointmentCheckinDate/MonthDayYearTime", FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentCheckinDate.ToString());
            this.FormatElementFromNode(appointmentNode, "AppointmentDischargeDate/MonthDayYearTime", FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentDischargeDate.ToString());
            this.FormatElementFromNode(appointmentNode, "AppointmentEndDate/MonthDayYearTime", FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentEndDate.ToString());
            // The "Appointment" prefix makes the case fields AppointmentCaseNumber,
            // AppointmentCaseName and so on, read from the same appointment node.
            this.GetCaseInfo(appointmentNode, "Appointment");
            this.FormatElementFromNode(appointmentNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentReason.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentReason.ToString());

            // The referring provider is read from "ReferredByProvider…" elements but stored under
            // "ReferFrom…" names, so source and target prefixes differ here.
            this.FormatNamesNodes(appointmentNode, "ReferredByProvider", "ReferFrom");
            this.FormatAddressNodes(appointmentNode, "ReferredByProviderPrimary", "ReferFromPrimary");
            this.FormatAddressNodes(appointmentNode, "ReferredByProviderSecondary", "ReferFromSecondary");

            // The one local variable is reused for three phone lists in turn: referrer,
            // appointment site and appointment provider. Each is selected again before it is
            // passed on.
            XmlNode providerPhones = appointmentNode.SelectSingleNode("ReferredByPhones");
            this.FormatPhoneList(providerPhones, false, null);

            this.FormatElementFromNode(appointmentNode, "ReferredByPrimaryEmail", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ReferFromPrimaryEmail.ToString());
            this.FormatElementFromNode(appointmentNode, "ReferredBySecondaryEmail", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ReferFromSecondaryEmail.ToString());
            this.FormatElementFromNode(appointmentNode, "ReferredBySpecialty", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ReferFromSpecialty.ToString());
            this.FormatElementFromNode(appointmentNode, "AppointmentReferringDate/MonthDayYear", FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentReferringDate.ToString());

            this.FormatElementFromNode(appointmentNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentSiteName.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentSiteName.ToString());
            this.FormatAddressNodes(appointmentNode, "AppointmentSite", "AppointmentSite");

            providerPhones = appointmentNode.SelectSingleNode("AppointmentSitePhones");
            this.FormatPhoneList(providerPhones, false, null);

            this.FormatElementFromNode(appointmentNode, "AppointmentStartDate/MonthDayYearTime", FrameworkBO.Util.EnglishTextFormatter.FieldNames.AppointmentStartDate.ToString());

            // The appointment provider is written to the same target names that
            // GetRequestedProviderInfo uses ("Provider", "ProviderPrimary", the provider email,
            // NPI, UPIN, DEA and specialty fields). When both methods run, both feed those fields.
            this.FormatNamesNodes(appointmentNode, "AppointmentProvider", "Provider");
            this.FormatAddressNodes(appointmentNode, "AppointmentProviderPrimary", "ProviderPrimary");
            this.FormatAddressNodes(appointmentNode, "AppointmentProviderSecondary", "ProviderSecondary");

            providerPhones = appointmentNode.SelectSingleNode("AppointmentProviderPhones");
            this.FormatPhoneList(providerPhones, false, null);

            this.FormatElementFromNode(appointmentNode, "AppointmentProviderPrimaryEmail", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderPrimaryEmail.ToString());
            this.FormatElementFromNode(appointmentNode, "AppointmentProviderSecondaryEmail", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderSecondaryEmail.ToString());
            this.FormatElementFromNode(appointmentNode, "AppointmentProviderIdentifierNPI", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderIdentifierNPI.ToString());
            this.FormatElementFromNode(appointmentNode, "AppointmentProviderIdentifierUPIN", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderIdentifierUPIN.ToString());
            this.FormatElementFromNode(appointmentNode, "AppointmentProviderDEA", UnPublishedFields.ProviderDEA.ToString());
            this.FormatElementFromNode(appointmentNode, "AppointmentProviderSpecialty", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ProviderSpecialty.ToString());
        }

        /// <summary>
        /// Copies case number, name, start and end dates, authorization code, type and phase from
        /// parentNode. Each target name is prefix plus the element name; for example, prefix
        /// "Appointment" with "CaseTypeName" gives "AppointmentCaseTypeName".
        /// </summary>
        private void GetCaseInfo(XmlNode parentNode, string prefix)
        {
            this.FormatElementFromNode(parentNode, "CaseNumber", prefix + "CaseNumber");
            this.FormatElementFromNode(parentNode, "CaseName", prefix + "CaseName");

            // The date elements are not read directly. Their "Text" child is passed, with the date
            // node as the context node.
            XmlNode dateNode = parentNode.SelectSingleNode("CaseStartDate");

            // The null check keeps FormatElementFromNode from being given a null context node when
            // the case has no start date. The end date below is guarded the same way.
            if (dateNode != null)
            {
                this.FormatElementFromNode(dateNode, "Text", prefix + "CaseStartDate");
            }

            dateNode = parentNode.SelectSingleNode("CaseEndDate");

            if (dateNode != null)
            {
                this.FormatElementFromNode(dateNode, "Text", prefix + "CaseEndDate");
            }

            this.FormatElementFromNode(parentNode, "CaseAuthorizationCode", prefix + "CaseAuthorizationCode");

            this.FormatElementFromNode(parentNode, "CaseTypeName", prefix + "CaseTypeName");
            this.FormatElementFromNode(parentNode, "CasePhaseName", prefix + "CasePhaseName");
        }

        /// <summary>
        /// Returns an XmlDocument built from the content sources whose ListDataFormatter record has
        /// the given Name. If no record matches, no record has an assembly name, or every source
        /// returns null or empty text, the document is empty and callers' SelectSingleNode calls
        /// return null.
        /// </summary>
        private XmlDocument GetContentSourceDocument(string name, Guid uid)
        {
            XmlDocument contentDoc = new XmlDocument();

            // The fetch asks objectContext for ListDataFormatter objects qualified by an equality
            // condition on Name, so the name string must match the stored record name exactly.
            FetchSpecification fs = new FetchSpecification(typeof(ListDataFormatter));
            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendCondition("Name", DynamicQualifier.ComparisonType.Equals, name);
            fs.Qualifier = dq.Qualifer;
            var dataFormatters = objectContext.GetObjects(fs);

            if (dataFormatters.Count > 0)
            {
                foreach (ListDataFormatter ldf in dataFormatters)
                {
                    // Records without a content source assembly name are skipped, because there is
                    // nothing to pass to CallContentSource.
                    if (ldf.ContentSourceAssemblyQualifiedName != null)
                    {
                        string requestedFields = null;
                        // Only the visit source gets an explicit field request. For any other
                        // name, requestedFields stays null when it is passed to CallContentSource.
                        if (name == "Visit Standard Data")
                        {
                            // Every name in the VisitContentSource.FieldNames enum is requested,
                            // plus three names that are not in that enum.
                            List<string> FieldNames = Enum.GetNames(typeof(global::FrameworkBO.Util.DataFormatters.VisitContentSource.FieldNames)).ToList();
                            FieldNames.AddRange(new List<string>
                            {
                            "ActiveDiagnosis",
                            "ProviderPermanentSignature",
                            "ReferredByProvider"
                            });
                            // XElement.ToString serializes the block, for example <Fields><Field
                            // Name="ActiveDiagnosis" />…</Fields>, with one Field element per name
                            // in list order. The list is rebuilt on each pass of the loop.
                            requestedFields = CreateRequestedFields(FieldNames).ToString();
                        }
                        string xml = this.CallContentSource(ldf.ContentSourceAssemblyQualifiedName, requestedFields, uid);
                        if (xml != null && xml.Length > 0)
                        {
                            // When saveFiles is true, the raw XML is written out under the
                            // formatter record's name before it is parsed, so the text is saved
                            // even if LoadXml then throws on malformed XML.
                            if (this.saveFiles == true)
                            {
                                this.SaveToFile(xml, ldf.Name);
                            }

                            // LoadXml replaces the whole document. If several matching records
                            // return XML, only the last non-empty result is kept.
                            contentDoc.LoadXml(xml);
                        }
                    }
                }
            }

            return contentDoc;
        }

        /// <summary>
        /// Creates the xml representing the block of fields that we want to request information on
        /// <Fields>
        ///     <Field Name="SomeField1" />
        ///     <Field Name="SomeField2" />
        /// </Fields> 
        /// </summary>
        private XElement CreateRequestedFields(List<string> requestFields)
        {
            // A null requestFields skips the ForEach through the null-conditional, so the result
            // is an empty Fields element. Repeated names produce repeated Field elements.
            XElement xele = new XElement("Fields");

            requestFields?.ForEach(fieldName =>
            {
                xele.Add(CreateField(fieldName));
            });
            return xele;
        }

        /// <summary>
        /// Builds one Field element with a Name attribute and any extra attributes given.
        /// SetAttributeValue overwrites an attribute that already exists, so a "Name" key in
        /// attributes replaces fieldName, and a later duplicate key wins.
        /// </summary>
        private XElement CreateField(string fieldName, List<KeyValuePair<String, String>> attributes = null)
        {
            XElement xele = new XElement("Field");
            xele.SetAttributeValue("Name", fieldName);

            attributes?.ForEach(attr =>
            {
                // SetAttributeValue with a null value removes the attribute instead of writing an
                // empty one.
                xele.SetAttributeValue(attr.Key, attr.Value);
            });

            return xele;
        }

        /// <summary>
        /// Fills the pharmacy name, the "PatientPharmacy" address and the pharmacy phones from a
        /// patient node that the caller has already selected.
        /// </summary>
        private void GetPharmacyInfo(XmlNode patientNode)
        {
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPharmacyName.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPharmacyName.ToString());
            this.FormatAddressNodes(patientNode, "PatientPharmacy", "PatientPharmacy");

            XmlNode pharmacyPhones = patientNode.SelectSingleNode("PatientPharmacyPhones");
            this.FormatPhoneList(pharmacyPhones, false, null);
        }

        /// <summary>
        /// Copies account balances and settings, then the same set of fields for the primary and
        /// the secondary insurance, from the patient node. Each source element has the same name as
        /// its target field.
        /// </summary>
        private void GetInsuranceInfo(XmlNode patientNode)
        {
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountName.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountName.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountPatientBalance.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountPatientBalance.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountTotalBalance.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountTotalBalance.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountType.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountType.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountSendStatement.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountSendStatement.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountPaymentPlanMinimum.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.AccountPaymentPlanMinimum.ToString());

            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceSubscriberRelationship.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceSubscriberRelationship.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsurancePayerPlan.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsurancePayerPlan.ToString());
            this.FormatAddressNodes(patientNode, "PatientPrimaryInsurance", "PatientPrimaryInsurance");

            // The variable holding the primary insurance phones is reassigned below for the
            // secondary insurance phones, so each FormatPhoneList call gets its own node or null.
            XmlNode patientPhones = patientNode.SelectSingleNode("PatientPrimaryInsurancePhones");
            this.FormatPhoneList(patientPhones, false, null);

            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceSubscriber.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceSubscriber.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceGroupID.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceGroupID.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceMemberID.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceMemberID.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceAuthorizeAssignment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceAuthorizeAssignment.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsurancePrimaryCoPay.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsurancePrimaryCoPay.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceSpecialistCoPay.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceSpecialistCoPay.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceOtherCoPay.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientPrimaryInsuranceOtherCoPay.ToString());

            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceSubscriberRelationship.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceSubscriberRelationship.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsurancePayerPlan.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsurancePayerPlan.ToString());
            this.FormatAddressNodes(patientNode, "PatientSecondaryInsurance", "PatientSecondaryInsurance");

            patientPhones = patientNode.SelectSingleNode("PatientSecondaryInsurancePhones");
            this.FormatPhoneList(patientPhones, false, null);

            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceSubscriber.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceSubscriber.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceGroupID.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceGroupID.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceMemberID.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceMemberID.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceAuthorizeAssignment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceAuthorizeAssignment.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsurancePrimaryCoPay.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsurancePrimaryCoPay.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceSpecialistCoPay.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceSpecialistCoPay.ToString());
            this.FormatElementFromNode(patientNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceOtherCoPay.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PatientSecondaryInsuranceOtherCoPay.ToString());
        }

        /// <summary>
        /// Fills the chief complaint and HPI fields from a visit node. Comment elements go through
        /// FormatCommentNode, and the other values go through FormatElementFromNode.
        /// </summary>
        private void GetCCInfo(XmlNode visitNode)
        {
            this.FormatCommentNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.CCComment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.CCComment.ToString());
            this.FormatCommentNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.HPIComment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.HPIComment.ToString());
            this.FormatCommentNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.EducationComment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.EducationComment.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.CCPhrase.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.CCPhrase.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.CCPhraseNotes.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.CCPhraseNotes.ToString());
            this.FormatElementFromNode(visitNode, UnPublishedFields.CCAddendumNotes.ToString(), UnPublishedFields.CCAddendumNotes.ToString());
            this.FormatElementFromNode(visitNode, UnPublishedFields.HPIAddendumNotes.ToString(), UnPublishedFields.HPIAddendumNotes.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.CCHPIClause.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.CCHPIClause.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.OtherCC.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.OtherCC.ToString());
            // The CCHPI element gives two renderings: FormattedText becomes the published
            // CCParagraph field, and FormattedList becomes the unpublished CCHPI field.
            this.FormatElementFromNode(visitNode, "CCHPI/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.CCParagraph.ToString());
            this.FormatElementFromNode(visitNode, "CCHPI/FormattedList", UnPublishedFields.CCHPI.ToString());
        }

        /// <summary>
        /// Fills the review-of-systems comment, the full, denies-only and complaints-only
        /// paragraphs, and the addendum notes from a visit node.
        /// </summary>
        private void GetROSInfo(XmlNode visitNode)
        {
            this.FormatCommentNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.ROSComment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.ROSComment.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.ROSParagraph.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.ROSParagraph.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.ROSParagraphDeniesOnly.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.ROSParagraphDeniesOnly.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.ROSParagraphComplaintsOnly.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.ROSParagraphComplaintsOnly.ToString());
            this.FormatElementFromNode(visitNode, UnPublishedFields.ROSAddendumNotes.ToString(), UnPublishedFields.ROSAddendumNotes.ToString());
        }

        /// <summary>
        /// Fills the physical exam comment, the paragraph read from "PE/FormattedText", the
        /// abnormal-findings paragraph and the addendum notes.
        /// </summary>
        private void GetPEInfo(XmlNode visitNode)
        {
            this.FormatCommentNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PEComment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PEComment.ToString());
            this.FormatElementFromNode(visitNode, "PE/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.PEParagraph.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.PEAbnormalParagraph.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.PEAbnormalParagraph.ToString());
            this.FormatElementFromNode(visitNode, UnPublishedFields.PEAddendumNotes.ToString(), UnPublishedFields.PEAddendumNotes.ToString());
        }

        /// <summary>
        /// Fills the diagnosis fields from the DX and DXWithCodes elements, each as FormattedText
        /// and as FormattedList.
        /// </summary>
        private void GetDXInfo(XmlNode visitNode)
        {
            this.FormatCommentNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.DXComment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.DXComment.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.DXAssociationParagraph.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.DXAssociationParagraph.ToString());
            this.FormatElementFromNode(visitNode, "DXWithCodes/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.DXWithCodesParagraph.ToString());
            this.FormatElementFromNode(visitNode, "DXWithCodes/FormattedList", FrameworkBO.Util.EnglishTextFormatter.FieldNames.DXWithCodesList.ToString());
            this.FormatElementFromNode(visitNode, "DX/FormattedList", FrameworkBO.Util.EnglishTextFormatter.FieldNames.DXList.ToString());
            this.FormatElementFromNode(visitNode, "DX/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.DXParagraph.ToString());
            this.FormatElementFromNode(visitNode, UnPublishedFields.DxAddendumNotes.ToString(), UnPublishedFields.DxAddendumNotes.ToString());
            // The same "DXWithCodes/FormattedList" node that fills DXWithCodesList above is also
            // passed to FormatElementCollectionFromList with the names "DxWithCodes" and
            // "DxWithCode".
            this.FormatElementCollectionFromList(visitNode, "DXWithCodes/FormattedList", "DxWithCodes", "DxWithCode");
        }

        /// <summary>
        /// Fills the prescription fields from the RX and RXNoAssociation elements. Each
        /// FormattedList is written both as a single list field and through
        /// FormatElementCollectionFromList.
        /// </summary>
        private void GetRxInfo(XmlNode visitNode)
        {
            this.FormatCommentNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.RXComment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.RXComment.ToString());
            this.FormatElementFromNode(visitNode, "RX/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.RxParagraph.ToString());
            this.FormatElementFromNode(visitNode, "RXNoAssociation/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.RxParagraphNoAssociations.ToString());
            this.FormatElementFromNode(visitNode, "RX/FormattedList", FrameworkBO.Util.EnglishTextFormatter.FieldNames.RxList.ToString());
            this.FormatElementCollectionFromList(visitNode, "RX/FormattedList", "Rxs", "Rx");
            this.FormatElementCollectionFromList(visitNode, "RXNoAssociation/FormattedList", "RxNoAssociations", "RxNoAssociation");
            this.FormatElementFromNode(visitNode, "RXNoAssociation/FormattedList", FrameworkBO.Util.EnglishTextFormatter.FieldNames.RxListNoAssociations.ToString());
            this.FormatElementFromNode(visitNode, UnPublishedFields.RxAddendumNotes.ToString(), UnPublishedFields.RxAddendumNotes.ToString());
        }


        /// <summary>
        /// The source element "ServicesOrderedComment" and the target SOComment have different
        /// names, so here the source path is given as a string rather than taken from the enum.
        /// </summary>
        private void GetServicesOrderedInfo(XmlNode visitNode)
        {
            this.FormatCommentNode(visitNode, "ServicesOrderedComment", FrameworkBO.Util.EnglishTextFormatter.FieldNames.SOComment.ToString());
            this.FormatElementFromNode(visitNode, "ServicesOrdered/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ServicesOrderedParagraph.ToString());
            this.FormatElementFromNode(visitNode, "ServicesOrderedWithCodes/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ServicesOrderedWithCodesParagraph.ToString());
            this.FormatElementFromNode(visitNode, "ServicesOrdered/FormattedList", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ServicesOrderedList.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.SOResults.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.SOResults.ToString());
            // Only the with-codes list of ordered services is passed to
            // FormatElementCollectionFromList, under "SOWithCodes" and "SOWithCode". The plain
            // list is only written as the single ServicesOrderedList field.
            this.FormatElementCollectionFromList(visitNode, "ServicesOrderedWithCodes/FormattedList", "SOWithCodes", "SOWithCode");
            this.FormatElementFromNode(visitNode, UnPublishedFields.SOAddendumNotes.ToString(), UnPublishedFields.SOAddendumNotes.ToString());
        }

        /// <summary>
        /// Fills the services-performed fields. Alongside the paragraph and list fields it sets the
        /// unpublished E and M comment, diagnosis associations and addendum notes, and passes the
        /// with-codes list to FormatElementCollectionFromList.
        /// </summary>
        private void GetServicesPerformedInfo(XmlNode visitNode)
        {
            this.FormatCommentNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.ServicesPerformedComment.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.ServicesPerformedComment.ToString());
            this.FormatElementFromNode(visitNode, "ServicesPerformed/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ServicesPerformedParagraph.ToString());
            this.FormatElementFromNode(visitNode, "ServicesPerformedWithCodes/FormattedText", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ServicesPerformedWithCodesParagraph.ToString());
            this.FormatElementFromNode(visitNode, "ServicesPerformed/FormattedList", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ServicesPerformedList.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.SPResults.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.SPResults.ToString());
            this.FormatCommentNode(visitNode, UnPublishedFields.SPEandMComment.ToString(), UnPublishedFields.SPEandMComment.ToString());
            this.FormatElementFromNode(visitNode, UnPublishedFields.SPDxAssociations.ToString(), UnPublishedFields.SPDxAssociations.ToString());
            this.FormatElementFromNode(visitNode, UnPublishedFields.SPAddendumNotes.ToString(), UnPublishedFields.SPAddendumNotes.ToString());
            this.FormatElementCollectionFromList(visitNode, "ServicesPerformedWithCodes/FormattedList", "SPWithCodes", "SPWithCode");
        }

        /// <summary>
        /// Copies the reimbursement rule services paragraph and its codes-and-reasons field from
        /// elements of the same names on the visit node.
        /// </summary>
        private void GetReimbursementRuleProcedures(XmlNode visitNode)
        {
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.ReimbursementRuleServicesParagraph.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.ReimbursementRuleServicesParagraph.ToString());
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.ReimbursementRuleServicesCodesAndReasons.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.ReimbursementRuleServicesCodesAndReasons.ToString());
        }

        private void GetReviewOfHistoryInfo(XmlNode visitNode)
        {
            this.FormatElementFromNode(visitNode, FrameworkBO.Util.EnglishTextFormatter.FieldNames.ReviewOfHistoryParagraph.ToString(), FrameworkBO.Util.EnglishTextFormatter.FieldNames.ReviewOfHistoryParagraph.ToString());
        }

        /// <summary>
        /// Fills the diagnosis-history fields and then the patient history sections from the visit
        /// node, using the "Patient" prefix.
        /// </summary>
        private void GetVisitHistoryDetails(XmlNode visitNode)
        {
            // When visitForRPN is true, the active-diagnosis and medical-history fields are
            // skipped and only GetPatientHistoryDetails runs.
            if (visitForRPN == true)
            {
                this.GetPatientHistoryDetails(visitNode, "Patient");
                return;
            }
            // Each List path is read twice: FormatElementFromNodeList fills one field, and
            // FormatElementListFromNodeList fills a matching …List field from the same nodes.
            this.FormatElementFromNodeList(visitNode, "PatientActiveDiagnosis/List", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ActiveDiagnosis.ToString());
            this.FormatElementListFromNodeList(visitNode, "PatientActiveDiagnosis/List", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ActiveDiagnosisList.ToString());
            this.FormatElementFromNodeList(visitNode, "PatientActiveDiagnosisNamesOnly/List", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ActiveDiagnosisNamesOnly.ToString());
            this.FormatElementListFromNodeList(visitNode, "PatientActiveDiagnosisNamesOnly/List", FrameworkBO.Util.EnglishTextFormatter.FieldNames.ActiveDiagnosisListNamesOnly.ToString());
            this.FormatElementFromNodeList(visitNode, "PatientDiagnosisHistory/List", FrameworkBO.Util.EnglishTextFormatter.FieldNames.MedicalHistory.ToString());
            this.FormatElementFromNodeList(visitNode, "PatientDiagnosisHistoryNamesOnly/List", FrameworkBO.Util.EnglishTextFormatter.FieldNames.MedicalHistoryNamesOnly.ToString());
            this.FormatElementListFromNodeList(visitNode, "PatientDiagnosisHistory/List", FrameworkBO.Util.EnglishTextFormatter.FieldNames.MedicalHistoryList.ToString());
            this.FormatElementListFromNodeList(visitNode, "PatientDiagnosisHistoryNamesOnly/List", FrameworkBO.Util.EnglishTextFormatter.FieldNames.MedicalHistoryListNamesOnly.ToString());
            this.GetPatientHistoryDetails(visitNode, "Patient");
        }

        /// <summary>
        /// Runs the history section readers in a fixed order with the same node and prefix, then
        /// loads the patient's cases and problems. GetPatientHistoryComment is the only reader not
        /// given the prefix.
        /// </summary>
        private void GetPatientHistoryDetails(XmlNode patientHistoryNode, string prefix)
        {
            this.GetPatientSurgicalHistory(patientHistoryNode, prefix);
            this.GetPatientAllergyHistory(patientHistoryNode, prefix);
            this.GetPatientSocialHistory(patientHistoryNode, prefix);
            this.GetPatientSpecialtyHistory(patientHistoryNode, prefix);
            this.GetPatientFamilyHistory(patientHistoryNode, prefix);
            this.GetPatientInfectionHistory(patientHistoryNode, prefix);
            this.GetPatientGeneticScreening(patientHistoryNode, prefix);
            this.GetPatientHistoryComment(patientHistoryNode);
            this.GetPatientImmunizationHistory(patientHistoryNode, prefix);
            this.GetPatientMenstrualHistory(patientHistoryNode, prefix);
            this.GetPatientPregnancyHistory(patientHistoryNode, prefix);

            // The cases are queried through objectContext by this.patientUid, not read from
            // patientHistoryNode, so they depend on the formatter's patient id rather than the
            // node passed in.
            PatientCaseFactory factory = new PatientCaseFactory(this.objectContext);
            var col = factory.Find("PatientUid = {0}", this.patientUid);

            this.GetPatientCaseData(col);
            // Active problems and problem history are read with a source element name, a
            // collection field name and an item field name, all from UnPublishedFields.
            this.GetPatientProblems(patientHistoryNode, "ActiveProblems", UnPublishedFields.ActiveProblems.ToString(), UnPublishedFields.ActiveProblem.ToString());
            this.GetPatientProblems(patientHistoryNode, "ProblemHistory", UnPublishedFields.MedicalHistories.ToString(), UnPublishedFields.MedicalHistory.ToString());
        }
    }
}
#endregion "FrameworkBO namespace"
