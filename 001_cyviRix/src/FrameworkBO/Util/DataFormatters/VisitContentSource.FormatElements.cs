using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using Neo.Core;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource : ContentSourceBase
    {
        /// <summary>
        /// Writes the visit-level fields in a fixed order into the shared writer; nested sources
        /// write into the same stream, so moving a block changes where its elements appear in the
        /// output.
        /// </summary>
        protected void FormatElements()
        {

            var xmlParameterList = new List<string>();   // list of attributes and values

            // visit status text
            StringBuilder visitStatus = new StringBuilder();
            // Status text always starts with the completion sentence, so the length check below is
            // always true and VisitStatus is always written.
            if (visit.IsCompleted)
            {
                visitStatus.Append("Complete.");
            }
            else
            {
                visitStatus.Append("Incomplete.");
            }

            // Visit types other than the four listed add nothing beyond the completion sentence.
            if (visit.VisitTypeUid != Guid.Empty)
            {
                if (visit.VisitTypeUid == SystemGuid.VisitType_Private)
                {
                    visitStatus.Append("  Private Visit.");
                }
                else if (visit.VisitTypeUid == SystemGuid.VisitType_Lab)
                {
                    visitStatus.Append("  This visit was automatically created to process an unexpected laboratory report.");
                }
                else if (visit.VisitTypeUid == SystemGuid.VisitType_Refill || visit.VisitTypeUid == SystemGuid.VisitType_RxChange)
                {
                    visitStatus.Append("  This visit was automatically created to process a refill request.");
                }
                else if (visit.VisitTypeUid == SystemGuid.VisitType_StrikeOut)
                {
                    visitStatus.Append("  This visit has been struck out of this patient's record.");
                }
            }

            if (visitStatus.Length > 0)
            {
                FormatElement(FieldNames.VisitStatus.ToString(), visitStatus.ToString());
            }

            // the saved date is the latest modification of the visit or its comments
            if (visit.VisitCommentVisit.Count > 0)
            {
                DateTime savedDate = visit.LastModifiedDate;
                if (visit.IsCompleted)
                {
                    // A comment counts as blank when its HTML, converted to text with line breaks
                    // and surrounding spaces removed, is null or empty; markup with no visible
                    // text is therefore blank too.
                    bool IsBlankHtml(string html) =>
                        string.IsNullOrEmpty(StringConverts.ConvertHtmlToText(html).Replace("\r\n", "").Trim());

                    // Sorted by DisplayOrder descending, so index 0 is the comment with the
                    // highest display order; the list is non-empty here because the outer check
                    // requires at least one comment.
                    IEntityObjectList<VisitComment> comments = visit.VisitCommentVisit.GetSortedList("DisplayOrder", SortDirection.Descending);
                    VisitComment comment = comments[0];

                    // an empty comment does not count, use the next one instead
                    bool isEmpty = new[]
                    {
                        comment.CCCommentHTML,
                        comment.HpiCommentHTML,
                        comment.RosCommentHTML,
                        comment.PECommentHTML,
                        comment.DXCommentHTML,
                        comment.RXCommentHTML,
                        comment.SPCommentHTML,
                        comment.SOCommentHTML,
                        comment.PhysicianCommentHTML,
                        comment.PlanCommentHTML,
                        comment.EduFormCommentHTML,
                        comment.PatientInstructionHTML,
                        comment.VitalCommentHTML,
                        comment.VisitCommentHTML,
                        comment.GeneralCommentHTML
                    }.All(IsBlankHtml);

                    // When every section of the top comment is blank, only the next comment in
                    // order is tried; a blank second comment is still used, and with a single
                    // comment no comment date is considered.
                    if (isEmpty)
                    {
                        comment = comments.Count > 1 ? comments[1] : null;
                    }

                    // The saved date only moves later, never earlier; with a visit modified at
                    // 10:00 and the chosen comment at 11:30, the saved date is 11:30, but a
                    // comment at 09:00 leaves it at 10:00.
                    if (comment != null && comment.LastModifiedDate > savedDate)
                    {
                        savedDate = comment.LastModifiedDate;
                    }
                }
                else
                {
                    // An incomplete visit takes the latest modification across all of its
                    // comments, blank or not.
                    foreach (VisitComment comment in visit.VisitCommentVisit)
                    {
                        if (comment.LastModifiedDate > savedDate)
                        {
                            savedDate = comment.LastModifiedDate;
                        }
                    }
                }

                FormatDateNode(FieldNames.VisitSavedDate.ToString(), savedDate);
            }
            else
            {
                // With no comments the saved date is the visit's own last modification date.
                FormatDateNode(FieldNames.VisitSavedDate.ToString(), visit.LastModifiedDate);
            }

            if (!visit.IsDBNullValue("VisitDate"))
            {
                FormatDateNode(FieldNames.VisitDate.ToString(), visit.VisitDate.Value);
            }

            if (!visit.IsDBNullValue("CompletedDate"))
            {
                FormatDateNode(FieldNames.VisitCompletedDate.ToString(), visit.CompletedDate);
            }

            if (!visit.IsDBNullValue("ClinicalNoteTypeUid"))
            {
                FormatElement(FieldNames.ClinicalNoteType.ToString(), visit.ClinicalNoteType.Name);
            }

            // historian and the historian's representative
            if (!visit.IsDBNullValue("HistorianUid") || !visit.IsDBNullValue("HistorianRepName"))
            {
                string historian = string.Empty;
                // The historian name is used only when the historian link is set and has a name; a
                // representative name alone still produces the field on its own, without the
                // separator.
                if (!visit.IsDBNullValue("HistorianUid") && !string.IsNullOrEmpty(visit.Historian.Name))
                {
                    historian = visit.Historian.Name;
                }

                if (!string.IsNullOrEmpty(visit.HistorianRepName))
                {
                    // The separator is added only between two non-empty parts, e.g. "Mother -
                    // Jane" versus just "Jane".
                    if (historian.Length > 0)
                    {
                        historian += " - ";
                    }
                    historian += visit.HistorianRepName;
                }

                // When both sources are set but empty, the Historian element is still written,
                // with an empty value.
                FormatElement(FieldNames.Historian.ToString(), historian);
            }

            // add the MedicalDecisionMaking to the View

            int medicalDecisionMaking = -1;

            var visitComplexity = this.visit.VisitComplexityVisit;
            if (visitComplexity?.BasedOnTypeID == VisitComplexity.BasedOnTypeIDs.VisitTypeandTimeAsMeds) {
                if (this.visit.VisitComplexityVisit.LevelOfCareNull is not null)
                {
                    // Counseling lowers the level of care by one, e.g. level 3 with counseling
                    // maps to 2, "Low Complexity"; level 0 with counseling gives -1 and falls
                    // through to the "None" output below.
                    medicalDecisionMaking = this.visit.VisitComplexityVisit.LevelOfCare + (this.visit.VisitComplexityVisit.TypeOfService == VisitComplexity.TypeOfServices.Counseling ? -1 : 0);
                }
            } else if (visitComplexity?.BasedOnTypeID == VisitComplexity.BasedOnTypeIDs.DocumentMDMSelected)  {

               // selected as part of MDM comment
                if (this.visit.VisitComplexityVisit.DocumentMdmSelectNull is not null)
                {
                    medicalDecisionMaking = this.visit.VisitComplexityVisit.DocumentMdmSelect;
                }
            }

            // Values above 4 match no case and produce an empty MedicalDecisionMaking value, while
            // negative values produce "None".
            if (medicalDecisionMaking >= 0)
            {
                string medicalDecisionMakingText = "";
                switch (medicalDecisionMaking)
                {
                    case 0:
                        medicalDecisionMakingText = "None";
                        break;
                    case 1:
                        medicalDecisionMakingText = "Straight Forward";
                        break;
                    case 2:
                        medicalDecisionMakingText = "Low Complexity";
                        break;
                    case 3:
                        medicalDecisionMakingText = "Moderate Complexity";
                        break;
                    case 4:
                        medicalDecisionMakingText = "High Complexity";
                        break;
                }

                FormatElement(FieldNames.MedicalDecisionMaking.ToString(), medicalDecisionMakingText);
            } else
            {
                FormatElement(FieldNames.MedicalDecisionMaking.ToString(), "None");
            }

            FormatGeneralComment();


            // The patient and care plan sections are loaded only when the caller asked for
            // specific fields; with no requested fields neither nested source runs.
            if (!visit.IsDBNullValue("PatientUid") && !string.IsNullOrEmpty(requestedFields))
            {

                string checkfields;

                // since referred by fields are part of the attributes or child xml elements, they can
                // not be serviced separately, must bring them all in collectively,
                // so hide them for now
                if (!visit.IsDBNullValue("ReferredByProviderUid") && NeedsReferringProvider(null))
                {
                    // Renaming "ReferredBy" in the field list keeps the patient and care plan
                    // sources from emitting referring provider fields; those are written together
                    // by the provider source further down, which is handed the unaltered field
                    // list.
                    checkfields = requestedFields.Replace("ReferredBy", "Refxxxxxxx");
                }
                else
                {
                    checkfields = requestedFields;
                }

                // patient specified as field . . .
                PatientContentSource patientContentSource = null;
                try
                {
                    patientContentSource = new PatientContentSource(this.visit.AccountUid);
                    patientContentSource.UseContextObjects = base.UseContextObjects;
                    patientContentSource.RPNOptions = base.rpnOptions;
                    // The patient source gets an empty prefix, so its elements sit at the same
                    // level as the visit fields.
                    patientContentSource.Load(this.writer, "", this.objectContext, checkfields, this.visit.PatientUid, null, this.extendedFieldParameters);
                }
                // ***********************************************************
                finally
                {
                    // Clearing the local reference only drops it; the nested source holds nothing
                    // that is released here.
                    patientContentSource = null;
                }
                // ***********************************************************

                // patient care plan familiar data elements must be listed under Visit
                PatientCarePlanContentSource patientCarePlanContentSource = null;
                try
                {
                    patientCarePlanContentSource = new PatientCarePlanContentSource();
                    patientCarePlanContentSource.UseContextObjects = base.UseContextObjects;
                    patientCarePlanContentSource.RPNOptions = base.rpnOptions;
                    patientCarePlanContentSource.NestedCall = true; // tell PCP that we already loaded in case statement
                    // The care plan source is keyed by the visit, not the patient, and writes its
                    // elements under the "Visit" prefix.
                    patientCarePlanContentSource.Load(this.writer, "Visit", this.objectContext, checkfields, this.visit.VisitUid, null, this.extendedFieldParameters);
                }
                // ***********************************************************
                finally
                {
                    patientCarePlanContentSource = null;
                }
                // ***********************************************************

            } // (!IsDBNullValue("PatientUid")   // Load Patient information into XML


            FormatVisitServiceSiteInformation();

            if (!visit.IsDBNullValue("ProviderUid")) // Load Provider information into XML
            {

                ProviderContentSource providerContentSource = null;
                try
                {
                    providerContentSource = new ProviderContentSource();
                    providerContentSource.UseContextObjects = base.UseContextObjects;
                    providerContentSource.RPNOptions = base.rpnOptions;
                    providerContentSource.NestedCall = true; // tell provider that we already loaded in case statement

                    // specified as provider in case but also could be specified in many other places
                    if (NeedsProvider(null))
                    {
                        // One provider source instance is reused for every provider load; the
                        // prefix argument ("", "Rendering", "ReferredBy") keeps the outputs apart.
                        providerContentSource.Load(this.writer, "", this.objectContext, requestedFields, this.visit.ProviderUid, null, this.fieldParameters);
                    }

                    // rendering Provider (typically reading physicial)
                    if (!visit.IsDBNullValue("RenderingProviderUid") && NeedsRenderingProvider(null))
                    {
                        providerContentSource.Load(this.writer, "Rendering", this.objectContext, requestedFields, this.visit.RenderingProviderUid, null, this.fieldParameters);
                    }

                    // referring provider (typically seen on labs that come back from physicial of record instead of our doc)
                    if (!visit.IsDBNullValue("ReferredByProviderUid") && NeedsReferringProvider(null))
                    {
                        // This is the load for which the ReferredBy fields were hidden from the
                        // patient and care plan sources above.
                        providerContentSource.Load(this.writer, "ReferredBy", this.objectContext, requestedFields, this.visit.ReferredByProviderUid, null, this.fieldParameters);
                    }

                    // When creating CS from either a referral OR a referredTo SOAP note, the CS must include a different provider element for the doc
                    // being referred to.
                    // This process will occur similar to the way the referringProvider element is populated. When building the CS, there will be 
                    // a global UID that is loaded into a list. If there is more than 1 UID there will be an element for each provider name.
                    // What I am doing below is first I check to see if this is the output for the Visit ContentSource or the Referral
                    // ContentSource. If it is the Visit, then I load any Providers that were referred to (that would be in the referrals list).
                    // If it is the Referrals ContentSource, then I load any Providers that were actually referred (that would be in the relationships list.
                    if (referrals != null || relations != null)
                    {
                        if (NeedsReferToProviders(null))
                        {
                            FormatReferToProviders(providerContentSource);
                        }
                    }

                }
                // ***********************************************************
                finally
                {
                    if (providerContentSource != null)
                        providerContentSource = null;
                }
                // ***********************************************************

            } // if "ProviderUid"


            if (!visit.IsDBNullValue("AppointmentUid") && NeedsAppointment(null))
            {
                // ***********************************************************
                AppointmentContentSource appointmentContentSource = null;
                try
                {
                    appointmentContentSource = new AppointmentContentSource();
                    appointmentContentSource.UseContextObjects = base.UseContextObjects;
                    appointmentContentSource.RPNOptions = base.rpnOptions;
                    appointmentContentSource.NestedCall = true; // tell appointment that we already loaded in case statement
                    // Appointment data comes from the linked appointment record;
                    // GetAppointmentInfo below adds the appointment details stored on the visit
                    // itself.
                    appointmentContentSource.Load(this.writer, "", this.objectContext, requestedFields, this.visit.AppointmentUid, null, this.fieldParameters);
                }
                // ***********************************************************
                finally
                {
                    if (appointmentContentSource != null)
                        appointmentContentSource = null;
                }
                // ***********************************************************
            } // appointment info


            // load appointment information that is stored within visit record
            GetAppointmentInfo();   // Load Appointment information into XML    outputs "AppointmentScheduled"

            // there is a default Prefix created automatically for the visit node that is not needed
            // the visit information is stored at the same level as the high level information XML
            // so we create an element to handle the visit specific fields and elements
            // it is treated similar to patient, provider.  

            // information not dependent on being part of full xml stream could be moved to the 
            // lower demand elements function calls
            xmlParameterList.Clear();

            if (visit.IsCompleted) // Load Visit information into XML
            {
                Guid providerSignatureUid = visit.ProviderSignatureUid;

                // An empty signature Uid means the completed visit is reported as unsigned instead
                // of writing a signature element.
                if (!providerSignatureUid.Equals(Guid.Empty))
                {
                    ProviderSignature providerSignature = visit.ProviderSignature;

                    xmlParameterList.Clear();
                    xmlParameterList.Add("ProviderName");
                    xmlParameterList.Add(visit.Provider.Person.FullName);
                    xmlParameterList.Add("Uid");
                    // Element attributes are passed as a flat list of alternating names and
                    // values, so entries must always be added in pairs.
                    xmlParameterList.Add(providerSignature.ProviderSignatureUid.ToString());
                    xmlParameterList.Add("Encoded");
                    xmlParameterList.Add("true");
                    xmlParameterList.Add("Format");
                    if (providerSignature.IsImage)
                    {
						xmlParameterList.Add("bitmap");
                    }
                    else
                    {
                    	xmlParameterList.Add("ink");
                    }
                    xmlParameterList.Add("version");
                    xmlParameterList.Add("1.0");
                    xmlParameterList.Add("Length");
                    // Length is the byte count of the raw signature, not of the Base64 text
                    // written as the element value; 300 bytes, for example, become 400 Base64
                    // characters.
                    xmlParameterList.Add(providerSignature.Signature.Length.ToString());
                    FormatElement(FieldNames.VisitProviderSignature.ToString(),
                        Convert.ToBase64String(providerSignature.Signature),
                        xmlParameterList);

                    StringBuilder sb = new StringBuilder();
                    // The signer's name is taken from the signature's provider, which may differ
                    // from the visit provider named in the signature element.
                    Person provider = visit.ProviderSignature.Provider.Person;

                    // Assembled as "First Middle Last Suffix, Prefix"; empty middle names,
                    // suffixes and prefixes are skipped along with their separators.
                    sb.Append(provider.FirstName);
                    if (provider.MiddleName != null && provider.MiddleName.Length > 0)
                        sb.Append(" " + provider.MiddleName);
                    sb.Append(" " + provider.LastName);
                    if (provider.Suffix != null && provider.Suffix.Length > 0)
                        sb.Append(" " + provider.Suffix);
                    if (provider.Prefix != null && provider.Prefix.Length > 0)
                        sb.Append(", " + provider.Prefix);

                    // The signing date is printed only when a completed date is stored; otherwise
                    // the text states that there is none.
                    if (visit.CompletedDateNull is not null)
                    {
                        FormatElement(FieldNames.VisitApprovalStatus.ToString(),
                                         "Electronically signed by: " + sb.ToString() + " on " + visit.CompletedDate.ToString(dateFormatNumbersTime));
                    } else
                    {
                        FormatElement(FieldNames.VisitApprovalStatus.ToString(),
                                "Electronically signed by: " + sb.ToString() + " with no Completed Date");
                    }

                    // Only do this if there is a Cosigner (common on nurse who did intake form
                    // and require physician signature with Completed Date(today).
                    if (this.cosigners != null  && this.cosigners.Count > 0)
                    {
                        // The attribute list is passed on still holding the signature attributes;
                        // the cosign formatting receives that list as it stands.
                        FormatCosignFields(xmlParameterList);
                    }

                }
                else  // note that a visitType of CC will not have a ProviderSigature but will usually be complete signed
                {
                    FormatElement(FieldNames.VisitApprovalStatus.ToString(), "Visit is completed but has no signature.");
                    if (this.cosigners != null && this.cosigners.Count > 0)
                    {
                        FormatCosignFields(xmlParameterList);
                    }
                }

            }
            else
            {
                FormatElement(FieldNames.VisitApprovalStatus.ToString(), "Visit is not completed.");
            }

            // Chief Complaint
            GetCCInfo();

            // Review of System
            GetROSInfo();

            // Physical Exam
            GetPEInfo(this.visit);

            // Diagnoses
            GetDXInfo();

            // Prescriptions
            GetRxInfo();

            // Auto MedListSummary
            GetMedicationSummary();

            // Procedures
            GetServicesOrderedInfo();

            // Services/Procedures that were Performed
            GetServicesPerformedInfo();

            // Create the Services in the PerformAfterVitalS form format so they can be referenced within the layout for supporting data.
            FormatInternalServicesField(visit, this.vpDxes, true);

            // Create the Services that need and ABN in the specified procedure template
            if (NeedsABNProcedures(null))
            {
                GetABNProcedures();
            }

            // Load the Services previously performed for the patient in a specific format (used by only 1 customer)
            GetServicesHistoryInfo();

            // Obtain the Procedure names from the configuration file.
            // This will allow us to name and order the procedures downstream for Epic integration
            GetReimbursementRuleProcedures();

            // Review of History
            if (NeedsField(requestedFields, FieldNames.ReviewOfHistoryParagraph.ToString()))
            {
                GetReviewOfHistoryInfo();
            }

            // OBF Fields
            // HIDN_FollowUpDate/Note...output if the first DX in Visit contains FollowUpDate (typically proprietary).
            GetDateInfo();

            // Used for (but not limited to) displaying an icon in the patient's Clinical screen if this visit still needs
            // to have something done.  The first Upcoming item not in forward status will be sent.
            // The field is VisitActionItem.
            GetVisitActionItem();

            GetActivitySinceLastVisit();

            // ***********************************************************
            // Load Patient history information into XML under <visitbase>
            HistoryContentSource patientHistoryContentSource = null;
            try
            {
                // Both history sources take the visit's completed date, which may be null for an
                // open visit.
                patientHistoryContentSource = new HistoryContentSource(visit.CompletedDateNull);
                patientHistoryContentSource.UseContextObjects = base.UseContextObjects;
                patientHistoryContentSource.RPNOptions = base.rpnOptions;
                patientHistoryContentSource.NestedCall = true;
                if (this.restrictedPatient != null)
                {
                    patientHistoryContentSource.RestrictedPatient = this.restrictedPatient;
                }

                // The patient-level history gets no extended field parameters, unlike the
                // visit-level history load below.
                patientHistoryContentSource.Load(this.writer, "Patient", this.objectContext, requestedFields, this.visit.PatientUid, null, null);
            }
            // ***********************************************************
            finally
            {
                if (patientHistoryContentSource != null)
                    patientHistoryContentSource = null;
            }
            // ***********************************************************

            // ***********************************************************
            // Load Patient/Visit history information into XML under nested <visitbase>
            HistoryContentSource visitHistoryContentSource = null;
            try
            {
                visitHistoryContentSource = new HistoryContentSource(visit.CompletedDateNull);
                visitHistoryContentSource.UseContextObjects = base.UseContextObjects;
                visitHistoryContentSource.RPNOptions = base.rpnOptions;
                visitHistoryContentSource.NestedCall = true;
                if (this.restrictedPatient != null)
                {
                    visitHistoryContentSource.RestrictedPatient = this.restrictedPatient;
                }
                // The visit-level history is still keyed by the patient Uid; only the "Visit"
                // prefix and the extended parameters set it apart from the patient-level load
                // above.
                visitHistoryContentSource.Load(this.writer, "Visit", this.objectContext, requestedFields, this.visit.PatientUid, null, this.extendedFieldParameters);
            }
            // ***********************************************************
            finally
            {
                if (visitHistoryContentSource != null)
                    visitHistoryContentSource = null;
            }
            // ***********************************************************

            GetPlanInfo();

            GetVitalsInfo();

            // This code, to create a SOAP note from an attachment with Xdoc,which
            // is the last supported vendor for such a process, will remain available until
            // the new process is available (via subsequently posted charges for a functional paradine).
            GetVisitAttachmentInfo();

            // Case information should come after visit (highest level) and patient (knows which case belongs to visit)
            if (this.visit.PatientCaseUid != Guid.Empty)
            {
                // ***********************************************************
                CaseContentSource caseContentSource = null;
                try
                {
                    caseContentSource = new CaseContentSource();
                    caseContentSource.UseContextObjects = base.UseContextObjects;
                    caseContentSource.RPNOptions = base.rpnOptions;
                    caseContentSource.NestedCall = true;
                    caseContentSource.Load(this.writer, "", this.objectContext, requestedFields, this.visit.PatientCaseUid, null, this.fieldParameters);
                }
                // ***********************************************************
                finally
                {
                    if (caseContentSource != null)
                        caseContentSource = null;
                }
                // ***********************************************************
            }

            GetVisitConfidentialInfo();

            // Track Lab and Radiology results that needed action documentation
            if (orderList is not null && orderList.Count > 0)
            {
                GetResultTrackingInfo(orderList);
            }
            // Associated results are built only when a template asks for them and there is at
            // least one associated order.
            if (NeedsVisitAssociatedResults(null))
            {
                if (associatedOrderList is not null && associatedOrderList.Count > 0)
                {

                    GetAssociatedOrderInfo(associatedOrderList);
                }
            }
            // The following should ensure some speed improvement for placeholders that don't have observation results in them.
            if (NeedsObservationResults(null))
            {
                // Observation results use the same associated order list, checked for content only
                // after the field is found to be needed.
                if (associatedOrderList?.Count > 0)
                {
                    GetObservationOrderInfo(associatedOrderList);

                }
            }

            GetAssessmentInfo(assessments);


            //Insert Insurance Info
            FormatInsuranceInfo();

            // Referral information
            if (NeedsField(null, FieldNames.VisitReferredTo.ToString()))
            {
                if (relations is not null && relations.Count > 0)
                {
                    // Only the referred-to relations are formatted, under the visit prefix plus
                    // VisitReferredTo.
                    FormatReferrals(GetReferredToRelations(relations?.ToList()) , Prefix + FieldNames.VisitReferredTo.ToString());
                }
            }

            if (NeedsField(requestedFields, FieldNames.FaxToPrimaryCareProvider.ToString()) ||
                NeedsField(requestedFields, FieldNames.FaxToReferringProvider.ToString()) ||
                NeedsField(requestedFields, FieldNames.FaxToReferralProvider.ToString()))
            {
                //A referral (step 1) results in a relationship in this list. We may want to filter for
                // where the relationship's Type(there is not enum for the type in business objects) is (1)
                //Foward(sent) or (2) the ProviderCareType=3(referral)
                List<PatientProviderRelationship> relationshipList = null;
                // Relationships are first limited to the primary care, referring, specialist and
                // other care types; the stored query below is used only when that filter returns
                // an empty list.
                var relationshipListFiltered = GetPatientProviderRelationships(new[]{
                                                            SystemGuid.ProviderCareTypePrimaryCare,
                                                            SystemGuid.ProviderCareTypeReferring,
                                                            SystemGuid.ProviderCareTypeSpecialist,
                                                            SystemGuid.ProviderCareTypeOther });

                // A null filtered list takes the else branch, where ToList on null would throw;
                // only an empty, non-null list falls back to the query.
                if (relationshipListFiltered is not null && relationshipListFiltered.Count == 0)
                {
                    relationshipList = new PatientProviderRelationshipFactory(objectContext).FetchEntityList("LoadPatientCSReferredTo",
                         new object[] { "@PatientUid", patient.PersonUid })?.ToList();

                }
                else
                {
                    relationshipList = relationshipListFiltered.ToList();
                }

                // A null or empty relationship list writes none of the three fax fields.
                if (relationshipList?.Count > 0)
                {

                    if (NeedsField(requestedFields, FieldNames.FaxToPrimaryCareProvider.ToString()))
                    {
                        // try identifing primary care provider
                        var result = relationshipList.Where(x => x.ProviderCareTypeUid == SystemGuid.ProviderCareTypePrimaryCare).ToList();

                        // output the phone number(s)
                        FormatProviderPhones(result, FieldNames.FaxToPrimaryCareProvider.ToString(), "fax", false);
                    }

                    if (NeedsField(requestedFields, FieldNames.FaxToReferringProvider.ToString()))
                    {
                        // try identifing the referring provider
                        var result = relationshipList.Where(x => x.ProviderCareTypeUid == SystemGuid.ProviderCareTypeReferring).ToList();

                        // output the phone number(s)
                        FormatProviderPhones(result, FieldNames.FaxToReferringProvider.ToString(), "fax", false);
                    }

                    if (NeedsField(requestedFields, FieldNames.FaxToReferralProvider.ToString()))
                    {
                        // try identifing referral providers
                        var result = relationshipList.Where(x => x.ProviderCareTypeUid == SystemGuid.ProviderCareTypeSpecialist
                                                               || x.ProviderCareTypeUid == SystemGuid.ProviderCareTypeOther).ToList();

                        // output the phone number(s)
                        // output with prefix
                        FormatProviderPhones(result, FieldNames.FaxToReferralProvider.ToString(), "fax", true);
                    }
                }
            }


            if (NeedsField(requestedFields, FieldNames.FaxToPatient.ToString()))
            {
                // Several patient fax numbers are joined into one element with the XML newline
                // separator, e.g. two numbers give one value on two lines; with none the element
                // is left out.
                List<string> phoneNumbers = GetPhoneNumbers(this.patient.Person, "fax");
                if (phoneNumbers?.Count > 0)
                {
                    FormatElementNoPrefix(FieldNames.FaxToPatient.ToString(), string.Join(newlineInXml, phoneNumbers));
                }
                
            }

            // provider direct email addresses
            // output with prefix
            FormatProviderDirectAddresses();

            // The list of next appointments is written last and is not checked against the
            // requested fields here.
            FormatNextAppointmentsList(FieldNames.NextAppointmentsListAll.ToString());
        }
    } // VisitContentSource
} // namespace
