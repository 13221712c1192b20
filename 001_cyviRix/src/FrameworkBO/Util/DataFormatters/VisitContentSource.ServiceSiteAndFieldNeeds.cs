/*
 * Writes visit-related parts of an XML document through the shared writer, and decides which
 * optional sections a request needs. The formatting methods cover the service site (with a
 * fallback chain when the visit has none), its phones, assessment forms, refer-to providers and an
 * addendum history string. The Needs methods pass a requested-fields string and a cache key to
 * NeedsData, which stores each answer in the Needs dictionary. After the first call for a key,
 * later calls return the stored value whatever fields they pass. A null fields string means every
 * section is wanted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource : ContentSourceBase
    {
        /// <summary>
        /// Emits nothing unless the VisitServiceSite section is needed. Otherwise it takes the
        /// first available source: the visit's own service site, then the provider's default site,
        /// then the practice settings. A missing visit site with a present default site still
        /// writes the name, address and phones, but only the visit's own site writes the
        /// ServiceSitePOS code.
        /// </summary>
        private void FormatVisitServiceSiteInformation()
        {
            if (NeedsField(null, "VisitServiceSite"))
            {
                if (visit.ServiceSite != null)
                {
                    // FormalName wins when it has text; otherwise Name is written, even if that is
                    // empty or null.
                    if (IsNotEmptyString(visit.ServiceSite.FormalName))
                    {
                        FormatElement(VisitContentSource.FieldNames.VisitServiceSiteName.ToString(), visit.ServiceSite.FormalName);
                    }
                    else
                    {
                        FormatElement(VisitContentSource.FieldNames.VisitServiceSiteName.ToString(), visit.ServiceSite.Name);
                    }

                    if (visit.ServiceSite.Address != null)
                    {
                        FormatAddress("VisitServiceSite", visit.ServiceSite.Address);
                    }
                    // Phones are only tried when Phone1 exists, because FormatServiceSitePhone
                    // treats the first phone as the main one and writes nothing if it has no
                    // number.
                    if (visit.ServiceSite.Phone1 != null)
                    {
                        FormatServiceSitePhone(visit.ServiceSite.Phone1, visit.ServiceSite.Phone2,
                                                visit.ServiceSite.Phone3, visit.ServiceSite.Phone4);
                    }
                    if (visit.ServiceSite.ServiceSiteType != null)
                    {
                        // Only the visit's own site carries a type, so the place-of-service code
                        // is written for this branch alone.
                        FormatElement("ServiceSitePOS", visit.ServiceSite.ServiceSiteType.ANSICode);
                    }
                }
                else if (this.visit.Provider.DefaultServiceSite != null)
                {
                    if ((IsNotEmptyString(this.visit.Provider.DefaultServiceSite.FormalName)))
                    {
                        FormatElement(VisitContentSource.FieldNames.VisitServiceSiteName.ToString(), this.visit.Provider.DefaultServiceSite.FormalName);
                    }
                    else
                    {
                        FormatElement(VisitContentSource.FieldNames.VisitServiceSiteName.ToString(), this.visit.Provider.DefaultServiceSite.Name);
                    }

                    if (this.visit.Provider.DefaultServiceSite.Address != null)
                    {
                        FormatAddress("VisitServiceSite", this.visit.Provider.DefaultServiceSite.Address);
                    }
                    if (this.visit.Provider.DefaultServiceSite.Phone1 != null)
                    {
                        FormatServiceSitePhone(this.visit.Provider.DefaultServiceSite.Phone1, this.visit.Provider.DefaultServiceSite.Phone2,
                            this.visit.Provider.DefaultServiceSite.Phone3, this.visit.Provider.DefaultServiceSite.Phone4);
                    }
                }
                else if (this.practiceSettings != null)
                {
                    // Practice settings have no formal name, so Name is used directly.
                    FormatElement(VisitContentSource.FieldNames.VisitServiceSiteName.ToString(), this.practiceSettings.Name);

                    if (this.practiceSettings.MainAddress != null)
                    {
                        FormatAddress("VisitServiceSite", this.practiceSettings.MainAddress);
                    }
                    if (this.practiceSettings.MainPhone != null)
                    {
                        // Practice settings offer a single phone, so the other three slots are
                        // null and are skipped inside FormatServiceSitePhone.
                        FormatServiceSitePhone(this.practiceSettings.MainPhone, null, null, null);
                    }

                }
            }
        }
        /// <summary>
        /// Writes a phones wrapper element only when phone1 has a non-empty number; phones 2 to 4
        /// are ignored otherwise, even if they have numbers. Inside the wrapper, each phone becomes
        /// an element named from its type. phone1 is also written as the main phone. A running
        /// "Type: number" line is kept for the combined element.
        /// </summary>
        private void FormatServiceSitePhone(Phone phone1, Phone phone2, Phone phone3, Phone phone4)
        {
            // Element names already written, used to skip later phones whose type maps to the same
            // name, so no element name is written twice.
            List<string> phoneTypes = new List<string>();
            System.Text.StringBuilder phoneList = new System.Text.StringBuilder();

            if ((phone1 != null) && (phone1.PhoneNumber != null) && (phone1.PhoneNumber.Length > 0))
            {
                writer.WriteStartElement(Prefix + VisitContentSource.FieldNames.VisitServiceSitePhones.ToString());

                // The phone type becomes part of an element name, so it is made into a valid XML
                // name first.
                string element = MakeValidXMLName(phone1.PhoneType);
                phoneTypes.Add(element);
                FormatElement("VisitServiceSite" + element + "Phone", phone1.PhoneNumber);
                // phone1 is always the main phone, whatever its type, so it appears twice: once
                // under its type name and once as MainPhone.
                FormatElement("VisitServiceSiteMainPhone", phone1.PhoneNumber);
                phoneList.Append(element + ": " + phone1.PhoneNumber);

                if ((phone2 != null) && (phone2.PhoneNumber != null) && (phone2.PhoneNumber.Length > 0))
                {
                    element = MakeValidXMLName(phone2.PhoneType);
                    // Duplicate check: if phone2's type maps to the same name as phone1's, phone2
                    // is dropped entirely, both from its own element and from the combined list.
                    // For example, two phones typed Office give one Office element and one
                    // "Office: ..." entry.
                    if (!phoneTypes.Contains(element))
                    {
                        phoneTypes.Add(element);
                        FormatElement("VisitServiceSite" + element + "Phone", phone2.PhoneNumber);
                        // Later entries are joined with a leading space, so the list reads "A: n1
                        // B: n2".
                        phoneList.Append(" " + element + ": " + phone2.PhoneNumber);
                    }
                }
                if ((phone3 != null) && (phone3.PhoneNumber != null) && (phone3.PhoneNumber.Length > 0))
                {
                    element = MakeValidXMLName(phone3.PhoneType);
                    if (!phoneTypes.Contains(element))
                    {
                        phoneTypes.Add(element);
                        FormatElement("VisitServiceSite" + element + "Phone", phone3.PhoneNumber);
                        phoneList.Append(" " + element + ": " + phone3.PhoneNumber);
                    }
                }

                if ((phone4 != null) && (phone4.PhoneNumber != null) && (phone4.PhoneNumber.Length > 0))
                {
                    element = MakeValidXMLName(phone4.PhoneType);
                    if (!phoneTypes.Contains(element))
                    {
                        phoneTypes.Add(element);
                        FormatElement("VisitServiceSite" + element + "Phone", phone4.PhoneNumber);
                        phoneList.Append(" " + element + ": " + phone4.PhoneNumber);
                    }
                }

                // Always true here, since phone1 was appended; Trim strips any edge spaces.
                if (phoneList.Length > 0)
                {
                    FormatElement("VisitServiceSiteAllPhone", phoneList.ToString().Trim());
                }
                // Closes the wrapper opened for phone1; the start and end calls are paired only
                // inside this branch.
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Builds one formatted text for all assessment forms and writes it as the AssessmentForms
        /// element. Nothing is written when the section is not needed or the list is null or empty.
        /// </summary>
        private void GetAssessmentInfo(IEntityObjectList<VisitAssessmentForm> assessments)
        {
            if (NeedsAssessments(null) && assessments != null && assessments.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                // Holds the previous form's name so a heading is written only when the name
                // changes. Only consecutive forms are grouped: forms named A, A, B, A give the
                // headings A, B, A.
                string name = "";

                foreach (VisitAssessmentForm form in assessments)
                {
                    if (name != form.Name)
                    {
                        // The markup is appended as text and then passed to FormatElement.
                        sb.Append("<bold>" + form.Name + "</bold> <newline/>");
                        name = form.Name;
                    }
                    // Each form's text sits under its heading, prefixed by the table separator and
                    // ended by the XML newline marker held in fields of this class.
                    sb.Append(tableSeparator + form.Text + newlineInXml);
                }
                FormatElement(VisitContentSource.FieldNames.AssessmentForms.ToString(), sb.ToString());
            }
        }
        #region Format Needs
        /// <summary>
        /// True when the requested fields mention either a signature field or the approval status;
        /// the answer is cached under NeedsSignatures.
        /// </summary>
        private bool NeedsSignatures(string fields)
        {
            return NeedsData(fields, new List<string>() { "Signature", VisitContentSource.FieldNames.VisitApprovalStatus.ToString() }, "NeedsSignatures");
        }

        private bool NeedsCCHPI(string fields)
        {
            // Matching is by substring, so any requested field containing one of these names turns
            // on the CC/HPI section.
            return NeedsData(fields, new List<string>() { VisitContentSource.FieldNames.CCHPI.ToString(),VisitContentSource.FieldNames.CCPhrase.ToString(),  
                                                        VisitContentSource.FieldNames.CCHPIClause.ToString(), VisitContentSource.FieldNames.OtherCC.ToString(),
                                                        VisitContentSource.FieldNames.CCAddendumNotes.ToString(), VisitContentSource.FieldNames.CCComment.ToString(), 
                                                        VisitContentSource.FieldNames.CCPhraseNotes.ToString(), 
                                                        VisitContentSource.FieldNames.HPIComment.ToString(),  VisitContentSource.FieldNames.HPIAddendumNotes.ToString(),
                                                        VisitContentSource.FieldNames.InternalNotes.ToString()}, "NeedsCCHPI");
        }

        private bool NeedsROS(string fields)
        {
            return NeedsData(fields, new List<string>() { VisitContentSource.FieldNames.ROSParagraph.ToString(), VisitContentSource.FieldNames.ROSComment.ToString(),
                                                        VisitContentSource.FieldNames.ROSParagraphComplaintsOnly.ToString(),
                                                        VisitContentSource.FieldNames.ROSParagraphDeniesOnly.ToString(), VisitContentSource.FieldNames.ROSAddendumNotes.ToString()}, "NeedsROS");
        }
        private bool NeedsPE(string fields)
        {
            return NeedsData(fields, new List<string>() { VisitContentSource.FieldNames.PE.ToString(), VisitContentSource.FieldNames.PEAbnormalParagraph.ToString(),
                       VisitContentSource.FieldNames.PEComment.ToString(), VisitContentSource.FieldNames.PEAddendumNotes.ToString()}, "NeedsPE");
        }

        private bool NeedsDX(string fields)
        {
            // DSMIVDX is listed here as well, so requesting it turns on both the DX section and
            // the DSM DX section.
            return NeedsData(fields, new List<string>() { VisitContentSource.FieldNames.DX.ToString(), VisitContentSource.FieldNames.DXComment.ToString(),
                                                        VisitContentSource.FieldNames.DXWithCodes.ToString(), VisitContentSource.FieldNames.DXAssociationParagraph.ToString(),
                                                        VisitContentSource.FieldNames.DxAddendumNotes.ToString(), 
                                                        VisitContentSource.FieldNames.DSMIVDX.ToString()}, "NeedsDX");
        }

        private bool NeedsDSMDX(string fields)
        {
            return NeedsData(fields, VisitContentSource.FieldNames.DSMIVDX.ToString(), "NeedsDSMDX");
        }

        /// <summary>
        /// The ABN procedures field also makes the services-ordered section needed, even when none
        /// of the usual SO fields is requested.
        /// </summary>
        private bool NeedsSO(string fields)
        {
            bool needsSO = NeedsData(fields, new List<string> { VisitContentSource.FieldNames.ServicesOrdered.ToString(), VisitContentSource.FieldNames.ServicesOrderedComment.ToString(),
                                                        VisitContentSource.FieldNames.ServicesOrderedWithCodes.ToString(), VisitContentSource.FieldNames.SOAddendumNotes.ToString(),
                                                        VisitContentSource.FieldNames.SODxAssociations.ToString(), VisitContentSource.FieldNames.SOResults.ToString()}, "NeedsSO");

            // Only reached when NeedsData found no SO field. By then NeedsData has already cached
            // false under NeedsSO, so the indexer assignment below overwrites that entry rather
            // than adding one.
            if (!needsSO && fields != null)
            {
                if (fields.Contains(VisitContentSource.FieldNames.ABNProcedures.ToString()))
                {
                    // Called for its effect of caching the NeedsABNProcedures answer; its return
                    // value is not used.
                    NeedsABNProcedures(fields);
                    needsSO = true;
                    this.Needs["NeedsSO"] = needsSO;
                }
            }
            return needsSO;
        }

        /// <summary>
        /// Same pattern as NeedsSO: ABN procedures also force the services-performed section, and
        /// the cached false is replaced by true.
        /// </summary>
        private bool NeedsSP(string fields)
        {
            bool needsSP = NeedsData(fields, new List<string>() { VisitContentSource.FieldNames.ServicesPerformed.ToString(), VisitContentSource.FieldNames.ServicesPerformedComment.ToString(),
                                                        VisitContentSource.FieldNames.ServicesPerformedWithCodes.ToString(), VisitContentSource.FieldNames.SPAddendumNotes.ToString(),
                                                        VisitContentSource.FieldNames.SPDxAssociations.ToString(), VisitContentSource.FieldNames.SPEandMComment.ToString(), VisitContentSource.FieldNames.SPResults.ToString()}, "NeedsSP");

            if (!needsSP && fields != null)
            {
                if (fields.Contains(VisitContentSource.FieldNames.ABNProcedures.ToString()))
                {
                    NeedsABNProcedures(fields);
                    needsSP = true;
                    this.Needs["NeedsSP"] = needsSP;
                }
            }
            return needsSP;
        }

        private bool NeedsABNProcedures(string fields)
        {
            return NeedsData(fields, VisitContentSource.FieldNames.ABNProcedures.ToString(), "NeedsABNProcedures");
        }

        private bool NeedsServicesHistory(string fields)
        {
            return NeedsData(fields, new List<string>() { VisitContentSource.FieldNames.ServicesOrderedHistory.ToString(), VisitContentSource.FieldNames.ServicesPerformedHistory.ToString() }, "NeedsServicesHistory");
        }

        private bool NeedsRX(string fields)
        {
            return NeedsData(fields, new List<string>() {VisitContentSource.FieldNames.RX.ToString(), VisitContentSource.FieldNames.RXNoAssociation.ToString(),
                                                        VisitContentSource.FieldNames.RXShort.ToString(), VisitContentSource.FieldNames.RXShortWithAssociation.ToString(),
                                                        VisitContentSource.FieldNames.RxAddendumNotes.ToString(), VisitContentSource.FieldNames.DXAssociationParagraph.ToString(),
                                                        VisitContentSource.FieldNames.RXAdministeredDetail.ToString(),
                                                        VisitContentSource.FieldNames.PatientMedicationSummary.ToString()}, "NeedsRX");
        }

        private bool NeedsRXTracking(string fields)
        {
            return NeedsData(fields, VisitContentSource.FieldNames.RXWithTracking.ToString(), "NeedsRXTracking");
        }

        private bool NeedsActiveMedsBeforeVisit(string fields)
        {
            return NeedsData(fields, VisitContentSource.FieldNames.ActivlanleRiationBeforeVisit.ToString(), "NeedsActiveMedsBeforeVisit");
        }

        private bool NeedsDiscontinuedMedsInVisit(string fields)
        {
            return NeedsData(fields, VisitContentSource.FieldNames.MedicationDiscontinuedInVisit.ToString(), "NeedsDiscontinuedMedsInVisit");
        }

        /// <summary>
        /// Has the same caching as NeedsData but is written out by hand. A null fields returns true
        /// without storing anything, so a later call with real fields still decides and caches the
        /// answer.
        /// </summary>
        private bool NeedsMedicationSummary(string fields)
        {
            bool needsMedicationSummary = false;

            if (this.Needs.TryGetValue("NeedsMedicationSummary", out needsMedicationSummary))
            {
                return needsMedicationSummary;
            }
            else if (fields == null)
            {
                return true;
            }
            else if (fields.Contains(VisitContentSource.FieldNames.PatientMedicationSummary.ToString()))
            {
                needsMedicationSummary = true;
            }
            // Add, not the indexer, is safe here because TryGetValue above showed the key is
            // absent.
            this.Needs.Add("NeedsMedicationSummary", needsMedicationSummary);
            return needsMedicationSummary;
        }

        /// <summary>
        /// Besides its fixed field names, this section counts as needed when the request mentions
        /// any standalone vital by name.
        /// </summary>
        private bool NeedsVitals(string fields)
        {
            bool needs = NeedsData(fields, new List<string>() { VisitContentSource.FieldNames.VitalsComment.ToString(),
                                                        VisitContentSource.FieldNames.DSMIVDX.ToString(),
                                                        VisitContentSource.FieldNames.VitalsAddendumNotes.ToString()}, "NeedsVitals");

            // Skipped when fields is null or blank. A null fields would not get this far anyway,
            // because NeedsData returns true for it.
            if (!needs && !String.IsNullOrWhiteSpace(fields))
            {
                // standaloneVitals maps ids to display names; only the names are checked.
                Dictionary<Guid, String>.ValueCollection vc = standaloneVitals.Values;
                foreach (String svname in vc)
                {
                    // The name is changed the same way it is when written as an element (valid XML
                    // name, no spaces), so it matches the field name the caller requested.
                    String vn = MakeValidXMLNameRemoveSpaces(svname);

                    if (fields.Contains(vn))
                    {
                        needs = true;
                        // Replaces the false that NeedsData cached, so later calls return true.
                        Needs["NeedsVitals"] = needs;
                        break;
                    }
                }
            }

            return needs;
        }

        private bool NeedsPlan(string fields)
        {
            return NeedsData(fields, new List<string>() { VisitContentSource.FieldNames.PatientInstruction.ToString(), VisitContentSource.FieldNames.PlanComment.ToString(),
                                                        VisitContentSource.FieldNames.PlanParagraph.ToString(), VisitContentSource.FieldNames.ReturnVisitTime.ToString(),
                                                        VisitContentSource.FieldNames.PatientInstruction.ToString(), VisitContentSource.FieldNames.PatientInstructionAddendumNotes.ToString(),
                                                        VisitContentSource.FieldNames.ArticulatedPlanText.ToString()}, "NeedsPlan");
        }

        private bool NeedsAttachments(string fields)
        {
            return NeedsData(fields, new List<string>() { VisitContentSource.FieldNames.VisitAttachments.ToString(),VisitContentSource.FieldNames.AttachmentsToVisitList.ToString() },
                        "NeedsAttachments");
        }

        private bool NeedsResults(string fields)
        {
            return NeedsData(fields, VisitContentSource.FieldNames.ResultTracking.ToString(),
                        "NeedsResults");
        }
        private bool NeedsVisitAssociatedResults(string fields)
        {
            return NeedsData(fields, VisitContentSource.FieldNames.ResultsAssociatedThisVisit.ToString(),
                        "NeedsVisitAssociatedResults");
        }

        private bool NeedsProvider(string fields)
        {
            // Substring matching means fields containing RenderingProvider or ReferToProvider also
            // contain "Provider", so they make this return true too.
            return NeedsData(fields, "Provider", "NeedsProvider");
        }

        private bool NeedsRenderingProvider(string fields)
        {
            return NeedsData(fields, "RenderingProvider", "NeedsRenderingProvider");
        }

        private bool NeedsReferringProvider(string fields)
        {
            return NeedsData(fields, "ReferredByProvider", "NeedsReferringProvider");
        }

        private bool NeedsReferToProviders(string fields)
        {
            return NeedsData(fields, new List<string>() { "ReferToProvider", "ReferralProvider" }, "NeedsReferToProviders");
        }


        private bool NeedsHistory(string fields)
        {
            // Broad substrings: any requested field containing, for example, "Active" or "Allergy"
            // turns on the history section.
            return NeedsData(fields, new List<string>() { "History", "Histories", "Allergy", "Active", "StandingOrder", "SpecialtyQAndA" }, "NeedsHistory");
        }

        private bool NeedsAppointment(string fields)
        {
            return NeedsData(fields, "Appointment", "NeedsAppointment");
        }

        private bool NeedsNextAppointment(string fields)
        {
            return NeedsData(fields, "NextAppointment", "NeedsNextAppointment");
        }
        private bool NeedsNextAppointmentAll(string fields)
        {
            // The field name is also the cache key, unlike the other methods that use a "Needs..."
            // key.
            return NeedsData(fields, VisitContentSource.FieldNames.NextAppointmentsListAll.ToString(), VisitContentSource.FieldNames.NextAppointmentsListAll.ToString());
        }
        private bool NeedsReimbursementRules(string fields)
        {
            return NeedsData(fields, new List<string>() { "ReimbursementRuleServicesParagraph", "ReimbursementRuleServicesCodesAndReasons" }, "NeedsReimbursementRules");
        }

        private bool NeedsAssessments(string fields)
        {
            return NeedsData(fields, "AssessmentForms", "NeedsAssessments");
        }
        private bool NeedsVisitAccountFields(string fields)
        {
            return NeedsData(fields, "VisitAccount", "VisitAccount");
        }
        private bool NeedsConfidentialNote(string fields)
        {
            return NeedsData(fields, VisitContentSource.FieldNames.VisitConfidentialNote.ToString(), VisitContentSource.FieldNames.VisitConfidentialNote.ToString());
        }
        private bool NeedsObservationResults(string fields)
        {
            return NeedsData(fields, VisitContentSource.FieldNames.ObservationValues.ToString(), "NeedsObservationResults");
        }
        //end of sections that need to be formatted
        private bool NeedsData(string fields, string fieldName, string dictKey)
        {
            return NeedsData(fields, new List<string>() { fieldName }, dictKey);
        }
        /// <summary>
        /// Central rule for every Needs method. A cached answer for dictKey is returned at once, so
        /// the first call fixes the result for that key. A null searchFields means everything is
        /// wanted: it returns true and caches nothing. Otherwise the answer is true if any target
        /// name occurs as a substring of searchFields, and it is cached.
        /// </summary>
        private bool NeedsData(string searchFields, List<string> targetFields, string dictKey)
        {
            bool needs = false;
            if (Needs.TryGetValue(dictKey, out needs))
            {
                return needs;
            }

            if (searchFields == null)
            { return true; }

            foreach (string field in targetFields)
            {
                // string.Contains is ordinal and case-sensitive, and it matches inside longer
                // names, so "Provider" is found in "ReferredByProvider".
                if (searchFields.Contains(field))
                {
                    needs = true;
                    break;
                }
            }

            // Add throws if the key already exists, which cannot happen here because the cache was
            // just checked; methods that change an entry later use the indexer instead.
            Needs.Add(dictKey, needs);
            return needs;
        }
        #endregion

        /// <summary>
        /// Writes a ReferToProviders wrapper with one ReferToProvider child per referred provider
        /// and per relationship that has a services provider. Each child gets a one-line summary,
        /// and after the wrapper closes, all summaries are written as a newline-separated list. An
        /// empty collection still produces an empty wrapper and an empty list element.
        /// </summary>
        private void FormatReferToProviders(ProviderContentSource providerContent)
        {
            // Summary lines, collected in the order the children are written.
            ArrayList names = new ArrayList();
            // One builder reused for every entry; it is cleared by setting Length to 0 before each
            // summary.
            StringBuilder refName = new StringBuilder();

            writer.WriteStartElement(Prefix + VisitContentSource.FieldNames.ReferToProviders.ToString());

            foreach (Provider referral in referrals)
            {
                writer.WriteStartElement("ReferToProvider");
                writer.WriteAttributeString("ReferToGuid", referral.PersonUid.ToString());

                //Load and format the referral providers
                providerContent.Load(writer, "ReferTo", objectContext, requestedFields, referral.PersonUid, null, null);

                refName.Length = 0;
                // The summary reads "Formal name  Main Phone: number  (Specialty)", leaving out
                // the parts that are missing.
                refName.Append(referral.Person.FullNameFormal);

                if ((referral.Person.Phone1 != null) && (referral.Person.Phone1.PhoneNumber != null))
                {
                    refName.Append("  Main Phone: ");
                    refName.Append(referral.Person.Phone1.PhoneNumber);
                }

                if (referral.Specialty != null)
                {
                    refName.Append("  (");
                    refName.Append(referral.Specialty.Name);
                    refName.Append(")");
                }

                names.Add(refName.ToString());

                writer.WriteEndElement();
            }

            foreach (PatientProviderRelationship relation in relations)
            {
                // Relationships without a services provider id are skipped, so they get neither an
                // element nor a summary line.
                if (relation.MedicalServicesProviderUid != Guid.Empty)
                {
                    writer.WriteStartElement("ReferToProvider");
                    writer.WriteAttributeString("ReferToGuid", relation.MedicalServicesProviderUid.ToString());

                    // Organisation providers are written from their corporation record: name,
                    // primary address, then phone and email.
                    Corporation corporation = relation.MedicalServicesProvider.Corporation;
                    FormatName("ReferToProvider", corporation);
                    FormatAddress("ReferToProviderPrimary", corporation.Address);
                    FormatPhoneAndEmail("ReferToProvider", corporation);

                    refName.Length = 0;
                    if (!string.IsNullOrEmpty(corporation.Name))
                    {
                        refName.Append(relation.MedicalServicesProvider.Corporation.Name);
                    }

                    if ((corporation.Phone1 != null) && (corporation.Phone1.PhoneNumber != null))
                    {
                        refName.Append("  Main Phone: ");
                        refName.Append(corporation.Phone1.PhoneNumber);
                    }


                    // The type name is read only when a type id is set, so an empty id adds no
                    // parentheses.
                    if (relation.MedicalServicesProvider.MedicalServicesTypeUid != Guid.Empty)
                    {
                        refName.Append("  (");
                        refName.Append(relation.MedicalServicesProvider.MedicalServicesType.Name);
                        refName.Append(")");
                    }


                    names.Add(refName.ToString());
                    writer.WriteEndElement();
                }
            }

            // Closes the wrapper before the list is written, so the list becomes a sibling of the
            // wrapper, not part of it.
            writer.WriteEndElement();
            //formatted list of names
            FormatElement(VisitContentSource.FieldNames.ReferralProvidersList.ToString(), NewLineSeparatedList(names));
        }

        /// <summary>
        /// Builds the addendum history text for a list of visit items; an empty string comes back
        /// for a null or empty list. Deleted items and addendum items each get a heading and their
        /// notes; any other item adds nothing. A trailing XML newline is added only when some text
        /// was produced.
        /// </summary>
        private string FormatAddendumHistory(IList orb)
        {
            StringBuilder sbResult= new StringBuilder();

            if ((orb == null) || (orb.Count == 0 ))
            {
                return sbResult.ToString();
            }

            string itemName = string.Empty;
            string orbNotes = string.Empty;
            string noteString = string.Empty;
            
            for (int i = 0; i < orb.Count; i++) 
            {
                // Each entry is cast to IEntityObject so that properties can be read by name.
                IEntityObject item = (IEntityObject)orb[i];
                itemName = this.ExtractVisitItemName(item);

                // Deleted items are handled first, so an item that is both deleted and an addendum
                // is shown as deleted.
                if ((bool)item.GetProperty("IsDelete"))
                {
                    // The heading is the item name followed by a colon; the false flag here sets
                    // it apart from the detail lines below, which pass true.
                    this.FormatAddendumNotesString(itemName + ":", null, false, sbResult);

                    if ((bool)item.GetProperty("IsAddendum")) //deleted addendum
                    {
                        this.FormatAddendumNotesString(ExtractAddendumAppendedText(item), null, true, sbResult);
                        // The addendum's earlier note history follows its appended text.
                        sbResult.Append(this.ExtractAddendumNotesHistoryText(item));
                    }

                    if (!item.IsDBNullValue("Notes")) //deleted item
                    {
                        string notes = (string)item.GetProperty("Notes");
                        // Notes on a deleted item are split: the text without the delete marker
                        // comes first, then the delete text itself.
                        this.FormatAddendumNotesString(this.StripDeleteString(notes), null, true, sbResult);
                        this.FormatAddendumNotesString(this.ExtractDeleteString(notes), null, true, sbResult);
                    }

                    // The item's deleted text always comes last for a deleted item.
                    this.FormatAddendumNotesString(ExtractAddendumDeletedText(item), null, true, sbResult);
                }
                else if ((bool)item.GetProperty("IsAddendum"))
                {
                    this.FormatAddendumNotesString(itemName + ":", null, false, sbResult);

                    // Appended text and history are shown only when AddendumNotes is present and
                    // not empty.
                    if ((!item.IsDBNullValue("AddendumNotes")) 
                                && (item.GetProperty("AddendumNotes").ToString().Length > 0)) //active addendum with addendum notes
                    {
                        this.FormatAddendumNotesString(ExtractAddendumAppendedText(item), null, true, sbResult);
                        sbResult.Append(this.ExtractAddendumNotesHistoryText(item));
                    }

                    if (!item.IsDBNullValue("Notes"))
                    {
                        // The null-conditional chain with a final empty default makes orbNotes
                        // empty rather than null, so the length checks below are safe.
                        orbNotes = (item.GetProperty("Notes"))?.ToString()?.Trim() ?? string.Empty;
                        if (orbNotes.Length > 0)
                        {
                            // The notes are split into the addendum part and the remaining text;
                            // the addendum part is written first, and the remaining text is
                            // labelled "Final Notes:".
                            noteString = this.StripAddendumString(orbNotes);
                            string addendumNotes = this.ExtractAddendumString(orbNotes);

                            if (addendumNotes.Length > 0)
                            {
                                this.FormatAddendumNotesString(addendumNotes, null, true, sbResult);
                            }

                            if (noteString.Length > 0)
                            {
                                this.FormatAddendumNotesString(noteString, "Final Notes:  ", true, sbResult);
                            }

                        }
                    }
                }
            }

            if (sbResult.Length > 0)
            {
                // A single newline marker ends the whole history so that it is set apart from any
                // text that follows it.
                sbResult.Append(newlineInXml);
            }

            return sbResult.ToString();
        }
    }
}
