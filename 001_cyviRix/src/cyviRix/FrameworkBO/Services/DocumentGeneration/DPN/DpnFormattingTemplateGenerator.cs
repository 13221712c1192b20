/*
 * Builds a DPN document from a formatting template for one visit procedure, then records that the
 * document was disclosed. GenerateFormattingTemplate picks the record that the template's root
 * object type points at. A TemplateInterpreter fills a server-side text control with the body and,
 * optionally, a Patient or Visit header. The control is saved in the requested stream type, and
 * only then is a disclosure audit written. The audit path loads the patient Person and fills
 * creation data through SetDisclosedBy and CcdDisclosureReason. It then hands that data to a
 * RecordDisclosureAuditCreator; no state is kept between calls.
 */
using System;
using FrameworkBO.FormattingTemplates;
using cyviRix.Prm.BusinessObject;
using  cyviRix.Framework.Context;
using TXTextControl;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.FrameworkBO.Util;
using Neo.Core;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using cyviRix.Framework.Exceptions;
using Neo.Framework;
using cyviRix.Framework.RTF;
using RecordDisclosureAudit = cyviRix.Prm.BusinessObject.RecordDisclosureAudit;

namespace cyviRix.FrameworkBO.Services.DocumentGeneration.DPN
{
    public class DpnFormattingTemplateGenerator : IDpnFormattingTemplateGenerator
    {
        /// <summary>
        /// Returns an empty string when visitProcedure is null. Returns null when the template or
        /// its root type is missing, or when no controlling record is found. Returns an RTF message
        /// for an unsupported root type. No audit is written in any of these cases; otherwise the
        /// trimmed saved document is returned after the audit has been created.
        /// </summary>
        public string GenerateFormattingTemplate(cyviRix.Prm.BusinessObject.ListFormattingTemplate formattingTemplate, StringStreamType streamType,  VisitProcedure visitProcedure, ObjectContext objectContext, CurrentUserDto currentUser, RestrictedPatient restrictedPatient = null)
        {
            if (visitProcedure == null)
            {
                return string.Empty;
            }
            
            Guid controllingUid = Guid.Empty;
            if (formattingTemplate == null || formattingTemplate.RootObjectType == null)
            {
                return null;
            }
            // Maps the template's root type to the uid the interpreter starts from; for example,
            // "Patient" uses the visit's patient uid and "ObservationOrder" uses the first linked
            // observation order.
            switch (formattingTemplate.RootObjectType)
            {
                case "Visit":
                    controllingUid = visitProcedure.VisitUid;
                    break;

                case "Patient":
                    controllingUid = visitProcedure.Visit.PatientUid;
                    break;

                case "VisitProcedure":
                    controllingUid = visitProcedure.VisitProcedureUid;
                    break;

                case "ObservationOrder":
                    // With no linked observation orders, controllingUid stays Guid.Empty and the
                    // check below returns null.
                    if (visitProcedure.ObservationOrderVisitProcedure.Count > 0)
                    {
                        controllingUid = visitProcedure.ObservationOrderVisitProcedure[0].ObservationOrderUid;
                    }
                    break;

                default:
                    // An unknown root type gets a readable RTF message instead of null, so the
                    // caller still receives a document body naming the supported origins.
                    return RTF.Text2Rtf("DPN does not support Content Origin of " + formattingTemplate.RootObjectType +
                                        ".\n(Supported Content Origins are Patient, Visit, VisitProcedure and Observation Order)");

            }

            if (controllingUid == Guid.Empty)
            {
                return null;
            }

            // The template's parameters are parsed here, before Interpret is called with the
            // template.
            formattingTemplate.ParseTemplateParameters();

            Guid providerUid = Guid.Empty;
            // Only the first referral link is used; with no links, or no provider relationship on
            // the first one, providerUid stays Guid.Empty.
            if (visitProcedure.PatientReferralVisitProcedure.Count > 0)
            {
                providerUid = visitProcedure.PatientReferralVisitProcedure[0].PatientProviderRelationship?.ProviderUid ?? Guid.Empty;
            }

            using (PrmServerTextControl myTxControl = new PrmServerTextControl())
            {
                TemplateInterpreter interpreter = new TemplateInterpreter();

                // The control is created before the interpreter writes into it, and the using
                // block disposes it after saving.
                myTxControl.Create();

                // Restricted-patient items are given to the interpreter only when the caller
                // supplies them.
                if (restrictedPatient != null)
                {
                    interpreter.RestrictedPatientItems = restrictedPatient;
                }

                interpreter.Interpret(formattingTemplate, controllingUid, myTxControl, providerUid, string.Empty, true);

                // The header is interpreted into the same control that already holds the body,
                // using the body template's page number location and style. A header template
                // whose root type is neither Patient nor Visit is skipped without error.
                if (formattingTemplate.HeaderTemplateUid != Guid.Empty)
                {
                    var template = objectContext.GetObjectFromTable<ListFormattingTemplate>(
                        formattingTemplate.HeaderTemplateUid, ObjectContext.LoadRules.IncludeLookups);

                    if (template != null)
                    {
                        switch (template.RootObjectType)
                        {
                            case "Patient":
                                interpreter.InterpretHeader(template, visitProcedure.Visit.PatientUid, myTxControl,
                                    formattingTemplate.PageNumberLocation, formattingTemplate.PageNumberStyle, true, null, null);
                                break;

                            case "Visit":
                                interpreter.InterpretHeader(template, visitProcedure.Visit.VisitUid, myTxControl,
                                    formattingTemplate.PageNumberLocation, formattingTemplate.PageNumberStyle, true, null, null);
                                break;
                        }
                    }
                }
                
                string result;

                // Save writes the control's content into result in the caller's stream type;
                // leading and trailing whitespace is trimmed before it is returned.
                myTxControl.Save(out result, streamType);
                result = result.Trim();

                // A database null in QualifiesAsClinicalSummary counts as a plain Disclosure; only
                // a stored true gives ClinicalSummary, and false also gives Disclosure.
                RecordDisclosureAudit.DisclosureTypes disclosureType = formattingTemplate.IsDBNullValue("QualifiesAsClinicalSummary") ? RecordDisclosureAudit.DisclosureTypes.Disclosure : (formattingTemplate.QualifiesAsClinicalSummary ? RecordDisclosureAudit.DisclosureTypes.ClinicalSummary : RecordDisclosureAudit.DisclosureTypes.Disclosure);

                // The audit runs after the document is saved, so an exception here, such as a
                // missing patient Person, reaches the caller and the document is not returned.
                CreateRecordDisclosureAudit(objectContext, visitProcedure.Visit.PatientUid, visitProcedure.VisitUid, currentUser, formattingTemplate.Name, disclosureType,
                    cyviRix.Prm.BusinessObject.RecordDisclosureAuditBase.DisclosureMethods.Electronic);

                return result;
            }
        }

        /// <summary>
        /// Builds and stores one disclosure audit for the patient and visit, with the method the
        /// caller passes in (Electronic from GenerateFormattingTemplate). It throws
        /// DeveloperException when personUid has no Person row, before any creation data is built.
        /// The patient Person is then used to fill in the disclosure description.
        /// </summary>
        private static void CreateRecordDisclosureAudit(ObjectContext objectContext, Guid personUid, Guid visitUid, CurrentUserDto currentUser, string documentName, RecordDisclosureAudit.DisclosureTypes disclosureType, RecordDisclosureAudit.DisclosureMethods disclosureMethod)
        {
            var recipientPerson = objectContext.GetObjectFromTable<Person>(personUid, ObjectContext.LoadRules.IncludeLookups);

            if (recipientPerson == null)
            {
                throw new DeveloperException("No Person entry found for " + personUid + ".  Exception thrown by CreateRecordDisclosureAudit.");
            }

            var recordDisclosureAuditCreationData =
                new RecordDisclosureAuditCreationData
                    {
                        PatientUid = personUid, 
                        DisclosureMethod = disclosureMethod, 
                        DisclosureType = disclosureType, 
                        VisitUid = visitUid, 
                        DocumentName = documentName
                    };

            // The reason is built for an empty recipient uid, so it carries only the referral
            // reason and its uid.
            var disclosureReason = CcdDisclosureReason(objectContext,Guid.Empty);

            SetDisclosedBy(objectContext, currentUser, recordDisclosureAuditCreationData);

            recordDisclosureAuditCreationData.SetDisclosureReason(disclosureReason);

            recordDisclosureAuditCreationData.FillInDisclosureDescription(recipientPerson, null);

            IRecordDisclosureAuditCreator recordDisclosureAuditCreator = new RecordDisclosureAuditCreator();

            recordDisclosureAuditCreator.CreateAudit(objectContext, recordDisclosureAuditCreationData);
        }

        /// <summary>
        /// Records who disclosed the document. An empty user uid is stored as is, with a null name.
        /// A uid with no Person row keeps the uid but leaves the name null.
        /// </summary>
        private static void SetDisclosedBy(ObjectContext objectContext, CurrentUserDto currentUser, RecordDisclosureAuditCreationData rdacd)
        {
            var disclosedByUid = currentUser.UserUid;
            string disclosedByName = null;

            if (disclosedByUid != Guid.Empty)
            {
                var disclosedBy = objectContext.GetObjectFromTable<Person>(disclosedByUid, ObjectContext.LoadRules.IncludeLookups);

                if (disclosedBy != null)
                {
                    disclosedByName = disclosedBy.FullName.Trim();
                }
            }

            rdacd.DisclosedByUid = disclosedByUid;
            rdacd.DisclosedBy = disclosedByName;
        }

        /// <summary>
        /// Builds a "Referral" disclosure reason with the referral reason uid. Recipient name,
        /// description and uid are set only when recipientUid is non-empty and that Person has an
        /// address with a FullAddress. With Guid.Empty, only Reason and ReasonUid are set.
        /// </summary>
        private static DisclosureReasonData CcdDisclosureReason(ObjectContext objectContext, Guid recipientUid)
        {
            string recipientName = "";
            string recipientDescription = "";


            if (recipientUid != Guid.Empty)
            {

                var person = objectContext.GetObjectFromTable<Person>(recipientUid, ObjectContext.LoadRules.IncludeLookups);

                if (person != null && person.Address1 != null && person.Address1.FullAddress != null)
                {
                    recipientName = person.FullNameFormal;
                    // Address line breaks are replaced by two spaces so that the description stays
                    // on one line.
                    recipientDescription = recipientName + " Address: " + person.Address1.FullAddress.Replace("\r\n", "  ");
                }


            }

            var drd = new DisclosureReasonData {Reason = "Referral"};
            if (!string.IsNullOrEmpty(recipientName))
            {
                drd.RecipientName = recipientName;
            }

            if (!string.IsNullOrEmpty(recipientDescription))
            {
                drd.RecipientDescription = recipientDescription;
            }

            drd.ReasonUid = SystemGuid.ListDisclosureReasonReferral;
            if (recipientUid != Guid.Empty)
            {
                drd.RecipientUid = recipientUid;
            }

            return drd;
        }
    }
}
