/*
 * Turns stored patient, visit, attachment and account data into elements on the shared XML writer,
 * one section per record. Each Get method loads a "Standard Data" XmlDocument for a uid through
 * GetContentSourceDocument and copies chosen nodes into output elements with the
 * FormatElementFromNode, FormatNamesNodes, FormatAddressNodes and FormatPhoneList helpers. Class
 * fields such as patientUid, referrals, visitForRPN, basicPatientInfoOnly and
 * formatEncodedSignatures decide which sections appear. The hasARP flag is shared state: whichever
 * of GetPatientInfo, GetVisitInfo or GetCollectionsInfo first reaches GetAccountResponsibleInfo
 * with a node writes the account responsible party, and later calls skip it. Every
 * WriteStartElement here is matched by a WriteEndElement on the same path, so callers can nest
 * these sections.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Neo.Core;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;

#endregion

namespace cyviRix.FrameworkBO.Util
{

    public partial class EnglishTextFormatter : SecuredSyncTask
    {
        #region Attachment Methods

        /// <summary>
        /// Writes one AttachmentGroup element holding one Attachment child per attachment in the
        /// group. Each child is classed by a LinkType of Text, Image, Binary or Other. Text
        /// children carry their text as element content. The other kinds carry only attributes.
        /// </summary>
        private void FormatAttachmentGroup(AttachmentGroup group)
        {
            // Holds attribute name/value pairs in alternating order for FormatElement. The list is
            // reused and cleared for each attachment, so no attributes carry over from the
            // previous one.
            List<string> attribList = new List<string>();
            writer.WriteStartElement(UnPublishedFields.AttachmentGroup.ToString());
            writer.WriteAttributeString("Uid", group.AttachmentGroupUid.ToString());
            // The group name is prefixed with its attachment type name only when a type is set.
            // For example, type "Lab" and group "Results" give "Lab - Results", and an empty type
            // uid gives just "Results".
            string linkName = ((group.AttachmentTypeUid.Equals(Guid.Empty)) ? string.Empty : group.AttachmentType.Name + " - ") + group.Name;
            writer.WriteAttributeString("LinkName", linkName);
            // ToShortDateString follows the current culture, so the LinkDate text varies with the
            // machine's regional settings.
            writer.WriteAttributeString("LinkDate", group.LastModifiedDate.ToShortDateString());

            foreach (Attachment attachment in group.AttachmentAttachmentGroup)
            {
                StringBuilder sb = new StringBuilder();
                attribList.Clear();
                attribList.Add("Uid");
                attribList.Add(attachment.AttachmentUid.ToString());

                //This is the type of attachment that will be shown in the viewer. 
                //The intention is to have the ability to show text (CCD and Non-Clinical Info)
                string contentTypeGroup = string.Empty;
                // With no content type the group stays empty, and the attachment can only end up
                // as Other or, through a graphic note, Image.
                if (attachment.AttachmentContentType != null)
                {
                    contentTypeGroup = TranslateContentType(attachment.AttachmentContentType);
                }

                attribList.Add("LinkType");
                // A struck-out attachment is hidden behind a text notice unless
                // rpnOptions.ShowStruckOutVisits is set. When that option is on, it is classified
                // like any other attachment.
                if (attachment.StrikeOut && !rpnOptions.ShowStruckOutVisits)
                {
                    attribList.Add("Text");
                    if (attachment.FileNameWithExtension != null)
                    {
                        // The file name is added only when known. For example, "scan.pdf" yields
                        // "scan.pdf:   This attachment struck from this patient's record. "
                        // followed by the strike-out notes.
                        sb.Append(attachment.FileNameWithExtension + ": ");
                    }
                    sb.Append("  This attachment struck from this patient's record. ");
                    sb.Append(attachment.StrikeOutNotes);
                }
                else
                {
                    // With no stored content, either a DB null or a size of 0, and a non-empty
                    // file path, the attachment is Other whatever its content type. This test runs
                    // before the image test, so a JPEG kept only as a file path is still Other.
                    if ((attachment.IsDBNullValue("AttachmentContentSize") || attachment.AttachmentContentSize == 0)
                        && attachment.FilePath != null && attachment.FilePath.Length > 0)
                    {
                        attribList.Add("Other");
                    }
                    else if (attachment.GraphicNote != null || contentTypeGroup == "JPEG" || contentTypeGroup == "JPG" || contentTypeGroup == "BMP")
                    {
                        // A graphic note makes the attachment an Image even when its content type
                        // is not one of the listed image groups.
                        attribList.Add("Image");
                    }
                    else if (contentTypeGroup == "TXT")
                    {
                        // Inline text needs all three: loaded raw content, a non-empty attachment
                        // type and a positive size. A TXT attachment missing any of them becomes
                        // Binary, and its content is not read.
                        if (attachment.RawAttachment != null && attachment.AttachmentTypeUid != Guid.Empty && attachment.AttachmentContentSize > 0)
                        {
                            //Text type attachments, primarily designed for CCD and Non Clinical Info
                            attribList.Add("Text");
                            byte[] AttachmentContent = attachment.RawAttachment.AttachmentContent;
                            for (int i = 0; i < AttachmentContent.Length; i++)
                            {
                                // Each byte becomes the char with the same numeric code. For
                                // example, byte 65 becomes 'A' and byte 233 becomes U+00E9. No
                                // multi-byte decoding is done, so every byte yields one char.
                                sb.Append((char)ushort.Parse(AttachmentContent[i].ToString(), NumberStyles.Integer));
                            }
                        }
                        else
                        {
                            attribList.Add("Binary");
                        }
                    }
                    else
                    {
                        attribList.Add("Other");
                    }
                }

                // Newlines in the text are swapped for newlineInXml before writing. Non-text kinds
                // pass an empty string, so the element carries only its attributes.
                if (sb.Length > 0)
                {
                    FormatElement(UnPublishedFields.Attachment.ToString(), sb.ToString().Replace("\n", newlineInXml), attribList);
                }
                else
                {
                    FormatElement(UnPublishedFields.Attachment.ToString(), "", attribList);
                }
            }


            // Closes the AttachmentGroup element opened at the top of the method.
            writer.WriteEndElement();
        }

        #endregion Attachment Methods

        #region Visit Methods

        /// <summary>
        /// Writes the visit's service site as practice fields: the name, the address under the
        /// "Practice" prefix, and the main phone.
        /// </summary>
        private void FormatPracticeInformation(XmlNode visitNode)
        {
            FormatElementFromNode(visitNode, "VisitServiceSiteName", FieldNames.PracticeName.ToString());
            FormatAddressNodes(visitNode, "VisitServiceSite", "Practice");
            XmlNode phoneNode = visitNode.SelectSingleNode("VisitServiceSitePhones/VisitServiceSiteMainPhone");
            // The practice phone is emitted only when the main phone node exists under
            // VisitServiceSitePhones.
            if (phoneNode != null)
            {
                FormatElementFromNode(visitNode, "VisitServiceSitePhones/VisitServiceSiteMainPhone", FieldNames.PracticePhone.ToString());
            }
        }
        #endregion Visit Methods

        #region Private Methods

        /// <summary>
        /// Escapes '&amp;', '&lt;' and '&gt;' only inside the content of each &lt;Notes
        /// ...&gt;...&lt;/Notes&gt; element, and copies all text outside those elements unchanged.
        /// For example, "&lt;Notes x=\"1\"&gt;5 &gt; 3&lt;/Notes&gt;" becomes "&lt;Notes
        /// x=\"1\"&gt;5 &amp;gt; 3&lt;/Notes&gt;". Null or empty input is returned as is.
        /// </summary>
        private string TranslateXmlSpecialCharacters(string input)
        {
            if (input == null || input.Length < 1)
            {
                return input;
            }
            StringBuilder sb = new StringBuilder();
            int left = 0;
            // When the input itself starts with "<Notes ", the first '>' closes that opening tag.
            // Otherwise the scan looks for the first "<Notes " after the first '>' and then for
            // the '>' that ends it.
            int openIndex = input.IndexOf(">");
            if (!input.StartsWith("<Notes "))
            {
                openIndex = input.IndexOf("<Notes ", openIndex);
                openIndex = input.IndexOf(">", openIndex + 1);
            }
            int closeIndex = input.IndexOf("</Notes>", openIndex);

            // Each pass copies the markup since left up to and including the opening tag's '>',
            // the escaped content, and the 8-character "</Notes>" tag.
            while (closeIndex > 0)
            {
                sb.Append(input.Substring(left, openIndex + 1 - left));

                string content = input.Substring(openIndex + 1, closeIndex - (openIndex + 1));
                // Ampersands are escaped first. If this ran after the other two steps, the '&' in
                // the "&lt;" and "&gt;" they produce would be escaped again. For example, "a<b&c"
                // becomes "a&lt;b&amp;c".
                string step1 = content.Replace("&", "&amp;");
                string step2 = step1.Replace("<", "&lt;");
                string step3 = step2.Replace(">", "&gt;");

                sb.Append(step3);
                sb.Append(input.Substring(closeIndex, 8));

                // Resumes scanning just past the copied closing tag. The loop stops when no
                // further "<Notes ", '>' or "</Notes>" is found.
                left = closeIndex + 8;
                if (left > input.Length)
                {
                    break;
                }
                openIndex = input.IndexOf("<Notes ", left);
                if (openIndex < 0)
                {
                    break;
                }
                openIndex = input.IndexOf(">", openIndex);
                if (openIndex < 1)
                {
                    break;
                }
                closeIndex = input.IndexOf("</Notes>", openIndex);
            }
            // Copies whatever follows the last processed closing tag, or the whole input if no
            // Notes content was found.
            sb.Append(input.Substring(left));
            return sb.ToString();
        }
        #endregion Private Methods

        #region Patient Methods

        /// <summary>
        /// Writes one Patient element for patientUid. Demographics, contacts, insurance and
        /// pharmacy data are always included. Account responsible party data is added when
        /// includeAccount is true, clinical history when basicPatientInfoOnly is false, and
        /// referring provider data when includeReferral is true and referrals exist. Nothing is
        /// written if patientUid is empty or the document has no Patient root.
        /// </summary>
        private void GetPatientInfo(bool includeAccount, bool includeReferral)
        {
            if (patientUid == Guid.Empty)
            {
                return;
            }

            XmlDocument patientDocument = GetContentSourceDocument("Patient Standard Data", patientUid);

            XmlNode patNode = patientDocument.SelectSingleNode("Patient");
            if (patNode == null)
            {
                return;
            }
            writer.WriteStartElement("Patient");

            FormatElementFromNode(patNode, FieldNames.PatientInfoSentence.ToString(), FieldNames.PatientInfoSentence.ToString());
            FormatNamesNodes(patNode, "Patient", "Patient");
            FormatElementFromNode(patNode, FieldNames.PatientExternalID.ToString(), FieldNames.PatientExternalID.ToString());
            // DOB and death date nodes hold several formats, and only their Text child is copied.
            // When either node is absent, that field is omitted.
            XmlNode tempNode = patNode.SelectSingleNode(FieldNames.PatientDOB.ToString());
            if (tempNode != null)
            {
                FormatElementFromNode(tempNode, "Text", FieldNames.PatientDOB.ToString());
            }

            tempNode = patNode.SelectSingleNode(FieldNames.PatientDeathDate.ToString());
            if (tempNode != null)
            {
                FormatElementFromNode(tempNode, "Text", FieldNames.PatientDeathDate.ToString());
            }

            FormatElementFromNode(patNode, FieldNames.PatientGender.ToString(), FieldNames.PatientGender.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientAge.ToString(), FieldNames.PatientAge.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientMedicalRecordNumber.ToString(), FieldNames.PatientMedicalRecordNumber.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientSSN.ToString(), FieldNames.PatientSSN.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientMaritalStatus.ToString(), FieldNames.PatientMaritalStatus.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientRace.ToString(), FieldNames.PatientRace.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientEthnicity.ToString(), FieldNames.PatientEthnicity.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientLanguage.ToString(), FieldNames.PatientLanguage.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientDominantHand.ToString(), FieldNames.PatientDominantHand.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientIsHispanic.ToString(), FieldNames.PatientIsHispanic.ToString());

            XmlNode phones = patNode.SelectSingleNode("PatientPhones");
            // Patient phones pass true and the "PatientAllPhone" name, while provider and account
            // phone lists below pass false and null.
            FormatPhoneList(phones, true, "PatientAllPhone");

            FormatElementFromNode(patNode, FieldNames.PatientPrimaryEmail.ToString(), FieldNames.PatientPrimaryEmail.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientSecondaryEmail.ToString(), FieldNames.PatientSecondaryEmail.ToString());

            FormatAddressNodes(patNode, "PatientPrimary", "PatientPrimary");
            FormatAddressNodes(patNode, "PatientSecondary", "PatientSecondary");

            // The photo uid comes from the Person object in objectContext, not from the patient
            // XML. It is written as an empty PatientPhoto element with a PatientPhotoUid
            // attribute, and only when a photo uid is set.
            Person person = objectContext.GetObjectFromTable<Person>(patientUid, ObjectContext.LoadRules.Default);
            if (person != null && person.PhotoAttachmentUid != Guid.Empty)
            {
                List<string> attribList = new List<string>();
                attribList.Add("PatientPhotoUid");
                attribList.Add(person.PhotoAttachmentUid.ToString());
                FormatElement(UnPublishedFields.PatientPhoto.ToString(), "", attribList);
            }

            tempNode = patNode.SelectSingleNode("PatientPronouns");
            //<PatientPronouns>
            //     <ObjectPronoun>him</ObjectPronoun>
            //     <CapitalizedObjectPronoun>Him</CapitalizedObjectPronoun>
            //     <SubjectPronoun>he</SubjectPronoun>
            //     <CapitalizedSubjectPronoun>He</CapitalizedSubjectPronoun>
            //     <PossessivePronoun>his</PossessivePronoun>
            //     <CapitalizedPossessivePronoun>His</CapitalizedPossessivePronoun>
            //</PatientPronouns>
            if (tempNode != null)
            {
                FormatElementFromNode(tempNode, FieldNames.ObjectPronoun.ToString(), FieldNames.ObjectPronoun.ToString());
                FormatElementFromNode(tempNode, FieldNames.CapitalizedObjectPronoun.ToString(), FieldNames.CapitalizedObjectPronoun.ToString());
                FormatElementFromNode(tempNode, FieldNames.SubjectPronoun.ToString(), FieldNames.SubjectPronoun.ToString());
                FormatElementFromNode(tempNode, FieldNames.CapitalizedSubjectPronoun.ToString(), FieldNames.CapitalizedSubjectPronoun.ToString());
                FormatElementFromNode(tempNode, FieldNames.PossessivePronoun.ToString(), FieldNames.PossessivePronoun.ToString());
                FormatElementFromNode(tempNode, FieldNames.CapitalizedPossessivePronoun.ToString(), FieldNames.CapitalizedPossessivePronoun.ToString());
            }

            FormatElementFromNode(patNode, FieldNames.ContactsNamesLine.ToString(), FieldNames.ContactsNamesLine.ToString());
            FormatElementFromNode(patNode, FieldNames.ContactsNamesMultiLine.ToString(), FieldNames.ContactsNamesMultiLine.ToString());
            FormatElementFromNode(patNode, FieldNames.ContactsWithAddress.ToString(), FieldNames.ContactsWithAddress.ToString());

            // Writing the account responsible party here sets hasARP, so the later calls from
            // GetVisitInfo and GetCollectionsInfo add nothing more.
            if (includeAccount)
            {
                GetAccountResponsibleInfo(patNode);
            }
            GetInsuranceInfo(patNode);

            FormatElementFromNode(patNode, FieldNames.PatientEmployer.ToString(), FieldNames.PatientEmployer.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientEmploymentStatus.ToString(), FieldNames.PatientEmploymentStatus.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientEmployedFrom.ToString(), FieldNames.PatientEmployedFrom.ToString());
            FormatElementFromNode(patNode, FieldNames.PatientEmployedTo.ToString(), FieldNames.PatientEmployedTo.ToString());

            GetPharmacyInfo(patNode);

            // Clinical sections load a second document, "History Standard Data", for the same
            // patient. Current medications and services history are always included. History
            // details and health maintenance are skipped when visitForRPN is set. Result tracking
            // and messages depend on NeedResultTracking and includeMessages.
            if (basicPatientInfoOnly == false)
            {
                XmlDocument historyDoc = GetContentSourceDocument("History Standard Data", patientUid);
                XmlNode patHistory = historyDoc.SelectSingleNode("Patient");

                GetCurrentMedicationInfo(patHistory, true, string.Empty);
                GetServicesHistoryInfo();
                if (visitForRPN == false)
                {
                    GetPatientHistoryDetails(patHistory, string.Empty);
                    GetHealthMaintenanceInfo(patHistory);
                }

                if (NeedResultTracking())
                {
                    GetResultTrackingInfo();
                }

                if (includeMessages)
                {
                    GetMessageInfo();
                }
            }

            // Primary care provider fields are written after the clinical sections, and they are
            // written even when only basic patient info is requested.
            FormatNamesNodes(patNode, "PrimaryCareProvider", "PrimaryCareProvider");
            FormatAddressNodes(patNode, "PrimaryCareProviderPrimary", "PrimaryCareProviderPrimary");
            FormatAddressNodes(patNode, "PrimaryCareProviderSecondary", "PrimaryCareProviderSecondary");

            phones = patNode.SelectSingleNode("PrimaryCareProviderPhones");
            FormatPhoneList(phones, false, null);
            FormatElementFromNode(patNode, FieldNames.PrimaryCareProviderPrimaryEmail.ToString(), FieldNames.PrimaryCareProviderPrimaryEmail.ToString());
            FormatElementFromNode(patNode, FieldNames.PrimaryCareProviderSecondaryEmail.ToString(), FieldNames.PrimaryCareProviderSecondaryEmail.ToString());
            FormatElementFromNode(patNode, FieldNames.PrimaryCareProviderSpecialty.ToString(), FieldNames.PrimaryCareProviderSpecialty.ToString());

            // Referring provider source nodes use the "ReferredByProvider" prefix but are written
            // under "ReferFrom" output names.
            if (includeReferral && referrals != null && referrals.Count > 0)
            {
                FormatNamesNodes(patNode, "ReferredByProvider", "ReferFrom");
                FormatAddressNodes(patNode, "ReferredByProviderPrimary", "ReferFromPrimary");
                FormatAddressNodes(patNode, "ReferredByProviderSecondary", "ReferFromSecondary");
                FormatElementFromNode(patNode, "ReferredByProviderPrimaryEmail", FieldNames.ReferFromPrimaryEmail.ToString());
                FormatElementFromNode(patNode, "ReferredByProviderSecondaryEmail", FieldNames.ReferFromSecondaryEmail.ToString());
                FormatElementFromNode(patNode, "ReferredByProviderSpecialty", FieldNames.ReferFromSpecialty.ToString());
            }

            // Closes the Patient element, which is opened only after both early returns have
            // passed.
            writer.WriteEndElement();
        }
        #endregion Patient Methods

        #region Visit Methods

        /// <summary>
        /// Writes one Visit element for the given uid. It holds visit attributes and dates,
        /// practice and provider data, signature and cosign status, referral data, then the
        /// clinical sections in a fixed order. Nothing is written for an empty uid or a document
        /// without a Visit root.
        /// </summary>
        private void GetVisitInfo(Guid inVisitUid)
        {
            if (inVisitUid == Guid.Empty)
            {
                return;
            }


            XmlDocument visitDocument = GetContentSourceDocument("Visit Standard Data", inVisitUid);

			XmlNode visitNode = visitDocument.SelectSingleNode("Visit");
			if (visitNode == null)
			{
				return;
			}
			writer.WriteStartElement("Visit");
			writer.WriteAttributeString("VisitUid", inVisitUid.ToString());

			// ChangeDate, Complete and VisitType are copied as attributes only when present on the
			// source node. They must be written before any child element, because XmlWriter
			// accepts attributes only right after WriteStartElement.
			XmlAttribute att = visitNode.Attributes["ChangeDate"];
			if (att != null)
			{
                writer.WriteAttributeString("ChangeDate", att.InnerText);
            }

			att = visitNode.Attributes["Complete"];
			if (att != null)
			{
				writer.WriteAttributeString("Complete", att.InnerText);
			}

			att = visitNode.Attributes["VisitType"];
			if (att != null)
			{
				writer.WriteAttributeString("VisitType", att.InnerText);
			}

			//            <VisitCompletedDate>26-Nov-14</VisitCompletedDate>
			XmlNode tempNode = visitNode.SelectSingleNode(FieldNames.VisitCompletedDate.ToString());
			if (tempNode != null)
			{
				FormatElementFromNode(tempNode, "Text", FieldNames.VisitCompletedDate.ToString());
			}

			//<VisitDate>
			//    <MonthDayYear>11-26-14</MonthDayYear>
			//    <Text>26-Nov-14</Text>
			//</VisitDate>
			tempNode = visitNode.SelectSingleNode(FieldNames.VisitDate.ToString());
			if (tempNode != null)
			{
				// VisitDate becomes one element with the MonthDayYear value as a ShortFormat
				// attribute and the Text value as content. The attribute is written first for the
				// same XmlWriter ordering reason.
				writer.WriteStartElement(FieldNames.VisitDate.ToString());

				XmlNode tempChild = tempNode.SelectSingleNode("MonthDayYear");
				if (tempChild != null)
				{
					writer.WriteAttributeString("ShortFormat", tempChild.InnerText);
				}

				tempChild = tempNode.SelectSingleNode("Text");
				if (tempChild != null)
				{
					writer.WriteString(tempChild.InnerText);
				}

				writer.WriteEndElement();
			}

			FormatPracticeInformation(visitNode);

			FormatNamesNodes(visitNode, "Provider", "Provider");
			FormatAddressNodes(visitNode, "ProviderPrimary", "ProviderPrimary");
			FormatAddressNodes(visitNode, "ProviderSecondary", "ProviderSecondary");

			XmlNode phones = visitNode.SelectSingleNode("ProviderPhones");
			FormatPhoneList(phones, false, null);
			FormatElementFromNode(visitNode, FieldNames.ProviderPrimaryEmail.ToString(), FieldNames.ProviderPrimaryEmail.ToString());
			FormatElementFromNode(visitNode, FieldNames.ProviderSecondaryEmail.ToString(), FieldNames.ProviderSecondaryEmail.ToString());
			FormatElementFromNode(visitNode, FieldNames.ProviderIdentifierNPI.ToString(), FieldNames.ProviderIdentifierNPI.ToString());
			FormatElementFromNode(visitNode, FieldNames.ProviderIdentifierUPIN.ToString(), FieldNames.ProviderIdentifierUPIN.ToString());
			FormatElementFromNode(visitNode, UnPublishedFields.ProviderDEA.ToString(), UnPublishedFields.ProviderDEA.ToString());

			FormatNamesNodes(visitNode, "RenderingProvider", "RenderingProvider");
			FormatAddressNodes(visitNode, "RenderingProviderPrimary", "RenderingProviderPrimary");
			FormatAddressNodes(visitNode, "RenderingProviderSecondary", "RenderingProviderSecondary");
			phones = visitNode.SelectSingleNode("RenderingProviderPhones");
			FormatPhoneList(phones, false, null);
			FormatElementFromNode(visitNode, FieldNames.RenderingProviderPrimaryEmail.ToString(), FieldNames.RenderingProviderPrimaryEmail.ToString());
			FormatElementFromNode(visitNode, FieldNames.RenderingProviderSecondaryEmail.ToString(), FieldNames.RenderingProviderSecondaryEmail.ToString());
			FormatElementFromNode(visitNode, FieldNames.RenderingProviderIdentifierNPI.ToString(), FieldNames.RenderingProviderIdentifierNPI.ToString());
			FormatElementFromNode(visitNode, FieldNames.RenderingProviderIdentifierUPIN.ToString(), FieldNames.RenderingProviderIdentifierUPIN.ToString());
			FormatElementFromNode(visitNode, "RenderingProviderDEA", "RenderingProviderDEA");

			// Refer-to providers are written only when the referrals collection has entries.
			if (referrals != null && referrals.Count > 0)
			{
				FormatReferToProviders(visitNode);
			}

			FormatElementFromNode(visitNode, FieldNames.ProviderSpecialty.ToString(), FieldNames.ProviderSpecialty.ToString());

			XmlNode signature = visitNode.SelectSingleNode("VisitProviderSignature");
			XmlNode approvalStatus = visitNode.SelectSingleNode("VisitApprovalStatus");
			XmlNode visitStatusNode = visitNode.SelectSingleNode("VisitStatus");

			List<string> attribList = new List<string>();
			bool visitApproved = false;
			// The signature element needs the signature, approval status and visit status nodes
			// all present. visitApproved stays false otherwise, and the cosign block below also
			// reads that flag.
			if (signature != null && approvalStatus != null && visitStatusNode != null)
			{
				// Only the exact text "Complete.", with its final period, counts as approved.
				visitApproved = (visitStatusNode.InnerText == "Complete.");
				att = signature.Attributes["Uid"];
				if (att != null)
				{
					attribList.Add("SignatureUid");
					attribList.Add(att.InnerText);
				}

				string statusString = approvalStatus.InnerText;
				int startPos = 0, endPos = 0, startDate = 0;
				// Parses text such as "Electronically signed by: X Y on 26-Nov-14". Position 26 is
				// the length of the prefix, giving Name "X Y" and VisitCompletedDate "26-Nov-14".
				// If the prefix or " on " is missing, both attributes are left out.
				if (statusString.StartsWith("Electronically signed by: "))
				{
					startPos = 26;
					endPos = statusString.IndexOf(" on ", startPos);
					if (endPos > 0)
					{
						startDate = endPos + 4;
					}
				}

				if (startPos > 0 && endPos > 0 && startDate > 0)
				{
					attribList.Add("Name");
					attribList.Add(statusString.Substring(startPos, endPos - startPos));
					attribList.Add("VisitCompletedDate");
					attribList.Add(statusString.Substring(startDate));
				}

				attribList.Add("Complete");
				attribList.Add((visitApproved ? "True" : "False"));

				FormatElement(UnPublishedFields.VisitProviderSignature.ToString(), "", attribList);
				// WriteRaw emits the signature text unescaped, and only for an approved visit when
				// formatEncodedSignatures is set.
				if (formatEncodedSignatures && visitApproved)
				{
					writer.WriteStartElement(UnPublishedFields.VisitProviderSignatureEncoded.ToString());
					writer.WriteRaw(signature.InnerText);
					writer.WriteEndElement();
				}
			}

			signature = visitNode.SelectSingleNode("ProviderPermanentSignature");
			// The permanent signature is emitted whenever its node exists, regardless of approval
			// state, and is marked encoded="true".
			if (signature != null)
			{
				att = signature.Attributes["Uid"];
				writer.WriteStartElement(FieldNames.ProviderPermanentSignature.ToString());
				if (att != null)
				{
					writer.WriteAttributeString("Uid", att.InnerText);
				}

				writer.WriteAttributeString("encoded", "true");
				writer.WriteRaw(signature.InnerText);
				writer.WriteEndElement();
			}

			signature = visitNode.SelectSingleNode("VisitCosignSignature");
			approvalStatus = visitNode.SelectSingleNode("VisitCosignStatus");

			// The cosign element is written whenever VisitCosignStatus exists, even without a
			// VisitCosignSignature node. In that case it simply has no SignatureUid.
			if (approvalStatus != null)
			{
				attribList.Clear();
				string statusString = approvalStatus.InnerText;
				int startPos = 0, endPos = 0, startDate = 0;
				bool approved = false;
				// "Approved by: " is 13 characters and "Waiting Approval by: " is 21. For example,
				// "Approved by: X on 27-Nov-14" gives Name "X" and ApprovedDate "27-Nov-14", while
				// a waiting status gives only a Name. Any other text leaves startPos at 0, so only
				// the Complete and Approved flags are written.
				if (statusString.StartsWith("Approved by: "))
				{
					startPos = 13;
					approved = true;
				}
				else if (statusString.StartsWith("Waiting Approval by: "))
				{
					startPos = 21;
				}

				endPos = statusString.IndexOf(" on ", startPos);
				if (endPos > 0)
				{
					startDate = endPos + 4;
				}

				if (startPos > 0 && endPos > 0 && startDate > 0)
				{
					attribList.Add("Name");
					attribList.Add(statusString.Substring(startPos, endPos - startPos));
					if (approved)
					{
						attribList.Add("ApprovedDate");
						attribList.Add(statusString.Substring(startDate));
					}
				}

				attribList.Add("Complete");
				// Complete repeats the visit's own approval from the signature block, and Approved
				// reflects the cosign state.
				attribList.Add((visitApproved ? "True" : "False"));
				attribList.Add("Approved");
				attribList.Add(approved ? "True" : "False");

				if (signature != null)
				{
					att = signature.Attributes["Uid"];
					if (att != null)
					{
						attribList.Add("SignatureUid");
						attribList.Add(att.InnerText);
					}

					// The encoded cosign signature is written before the
					// VisitApprovalProviderSignature element, so the two appear in that order in
					// the output.
					if (formatEncodedSignatures && approved)
					{
						writer.WriteStartElement(UnPublishedFields.VisitApprovalProviderSignatureEncoded.ToString());
						writer.WriteRaw(signature.InnerText);
						writer.WriteEndElement();
					}
				}
				FormatElement(UnPublishedFields.VisitApprovalProviderSignature.ToString(), "", attribList);
			}

			// Unlike GetPatientInfo, the visit always writes referring provider fields, without
			// checking referrals.
			FormatNamesNodes(visitNode, "ReferredByProvider", "ReferFrom");
			FormatAddressNodes(visitNode, "ReferredByProviderPrimary", "ReferFromPrimary");
			FormatAddressNodes(visitNode, "ReferredByProviderSecondary", "ReferFromSecondary");
			phones = visitNode.SelectSingleNode("ReferredByProviderPhones");
			FormatElementFromNode(visitNode, "ReferredByProviderPrimaryEmail", FieldNames.ReferFromPrimaryEmail.ToString());
			FormatElementFromNode(visitNode, "ReferredByProviderSecondaryEmail", FieldNames.ReferFromSecondaryEmail.ToString());
			FormatElementFromNode(visitNode, "ReferredByProviderSpecialty", FieldNames.ReferFromSpecialty.ToString());

            // These clinical sections are written in this order inside the Visit element. History
            // details are added only when visitNeedsHistory is set, and case info is skipped when
            // visitForRPN is set.
            GetCCInfo(visitNode);
			GetROSInfo(visitNode);
			GetPEInfo(visitNode);
			GetDXInfo(visitNode);
			GetRxInfo(visitNode);
			GetServicesOrderedInfo(visitNode);
			GetServicesPerformedInfo(visitNode);
			GetReimbursementRuleProcedures(visitNode);
			GetReviewOfHistoryInfo(visitNode);
			if (visitNeedsHistory)
			{
				GetVisitHistoryDetails(visitNode);
            }
			GetPlanInfo(visitNode);

			GetVitalsInfo(visitNode);
			GetVisitAttachmentInfo(visitNode);
			GetCurrentMedicationInfo(visitNode, true, "Visit");
			if (visitForRPN == false)
			{
				GetCaseInfo(visitNode, "Visit");
			}
			// This adds the visit's account responsible party only if no earlier call has set
			// hasARP.
			GetAccountResponsibleInfo(visitNode);

			writer.WriteEndElement();
		}
		#endregion Visit Methods

        #region AccountResponsibleParty Methods

        /// <summary>
        /// Writes the account responsible party's names, addresses, phones, emails, DOB, SSN,
        /// contacts and employment from rootNode. It writes at most once per formatter instance,
        /// because hasARP is set on the first call that has a node. A null rootNode returns before
        /// the flag is set, so a later call with data can still write it.
        /// </summary>
        private void GetAccountResponsibleInfo(XmlNode rootNode)
        {
            if (hasARP)
            {
                return;
            }

            if (rootNode == null)
            {
                return;
            }

            hasARP = true;

            FormatNamesNodes(rootNode, "AccountResponsibleParty", "AccountResponsible");
            FormatAddressNodes(rootNode, "AccountResponsiblePartyPrimary", "AccountResponsiblePrimary");
            FormatAddressNodes(rootNode, "AccountResponsiblePartySecondary", "AccountResponsibleSecondary");
            //<AccountResponsiblePartyPhones>
            //< AccountResponsiblePartyMainPhone>999-9999</AccountResponsiblePartyMainPhone>
            XmlNode phones = rootNode.SelectSingleNode("AccountResponsiblePartyPhones");
            FormatPhoneList(phones, false, null);
            FormatElementFromNode(rootNode, "AccountResponsiblePartyPrimaryEmail", FieldNames.AccountResponsiblePrimaryEmail.ToString());
            FormatElementFromNode(rootNode, "AccountResponsiblePartySecondaryEmail", FieldNames.AccountResponsibleSecondaryEmail.ToString());
            //<AccountResponsiblePartyDOB>
            //    <MonthDayYear>1940-10-30</MonthDayYear>
            //    <Text>30-Oct-40</Text>
            //</AccountResponsiblePartyDOB>
            FormatElementFromNode(rootNode, "AccountResponsiblePartyDOB/Text", FieldNames.AccountResponsibleDOB.ToString());
            FormatElementFromNode(rootNode, FieldNames.AccountResponsibleSSN.ToString(), FieldNames.AccountResponsibleSSN.ToString());
            FormatElementFromNode(rootNode, FieldNames.AccountResponsiblePrimaryContact.ToString(), FieldNames.AccountResponsiblePrimaryContact.ToString());
            FormatElementFromNode(rootNode, FieldNames.AccountResponsibleSecondaryContact.ToString(), FieldNames.AccountResponsibleSecondaryContact.ToString());
            //<AccountResponsiblePartyEmploymentInformation>
            FormatElementFromNode(rootNode, FieldNames.AccountResponsibleEmployer.ToString(), FieldNames.AccountResponsibleEmployer.ToString());
            FormatElementFromNode(rootNode, FieldNames.AccountResponsibleEmploymentStatus.ToString(), FieldNames.AccountResponsibleEmploymentStatus.ToString());
            FormatElementFromNode(rootNode, FieldNames.AccountResponsibleOccupation.ToString(), FieldNames.AccountResponsibleOccupation.ToString());
            //<AccountResponsiblePartyDateEmployed>
            FormatElementFromNode(rootNode, FieldNames.AccountResponsibleEmployedFrom.ToString(), FieldNames.AccountResponsibleEmployedFrom.ToString());
            FormatElementFromNode(rootNode, FieldNames.AccountResponsibleEmployedTo.ToString(), FieldNames.AccountResponsibleEmployedTo.ToString());
        }
        #endregion AccountResponsibleParty Methods

        #region  Collections Methods

        /// <summary>
        /// Adds the collections fields for accountResponsibleUid to whatever element is currently
        /// open on the writer, since this method opens none itself. It returns without writing when
        /// the uid is empty or the document has no AccountResponsibleParty root.
        /// </summary>
        private void GetCollectionsInfo()
        {
            if (accountResponsibleUid == Guid.Empty)
            {
                return;
            }

            XmlDocument responsibleDocument = GetContentSourceDocument("Account Responsible Party Standard Data", accountResponsibleUid);
            XmlNode accountResponsibleNode = responsibleDocument.SelectSingleNode("AccountResponsibleParty");
            if (accountResponsibleNode == null)
            {
                return;
            }

            // The party's identity fields may already have been written by a patient or visit
            // section, in which case hasARP makes this call a no-op. The payment and collection
            // fields below are written either way.
            GetAccountResponsibleInfo(accountResponsibleNode);
            FormatElementFromNode(accountResponsibleNode, AccountResponsibleOnly.LastPaymentAmount.ToString(), AccountResponsibleOnly.LastPaymentAmount.ToString());
            // Both date fields take the MonthDayYear form, unlike the DOB above, which uses the
            // Text form.
            FormatElementFromNode(accountResponsibleNode, "LastPaymentReceivedDate/MonthDayYear", AccountResponsibleOnly.LastPaymentReceivedDate.ToString());
            FormatElementFromNode(accountResponsibleNode, AccountResponsibleOnly.MinimumPaymentAmount.ToString(), AccountResponsibleOnly.MinimumPaymentAmount.ToString());
            FormatElementFromNode(accountResponsibleNode, "PaymentDueDate/MonthDayYear", AccountResponsibleOnly.PaymentDueDate.ToString());
            FormatElementFromNode(accountResponsibleNode, AccountResponsibleOnly.TotalBalanceInCollection.ToString(), AccountResponsibleOnly.TotalBalanceInCollection.ToString());
            FormatElementFromNode(accountResponsibleNode, AccountResponsibleOnly.CurrentCollectionFee.ToString(), AccountResponsibleOnly.CurrentCollectionFee.ToString());
            FormatElementFromNode(accountResponsibleNode, AccountResponsibleOnly.AccountsInCollectionList.ToString(), AccountResponsibleOnly.AccountsInCollectionList.ToString());
            FormatElementFromNode(accountResponsibleNode, AccountResponsibleOnly.PatientsInCollectionList.ToString(), AccountResponsibleOnly.PatientsInCollectionList.ToString());
            FormatElementFromNode(accountResponsibleNode, AccountResponsibleOnly.SuperbillsInCollectionList.ToString(), AccountResponsibleOnly.SuperbillsInCollectionList.ToString());
        }
        #endregion  Collections Methods
    }
}
