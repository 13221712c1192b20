/*
 * Renders a formatting template for a visit procedure into a server text control and records a
 * disclosure audit for the patient. GenerateFormattingTemplate picks the template's root object
 * from the procedure, interprets the template and an optional header into the control, and saves
 * it in the caller's format. It then writes the audit through CreateRecordDisclosureAudit, which
 * gets a referral reason from CcdDisclosureReason. The early returns for a missing procedure, an
 * unsupported root type or a missing root id skip the audit.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Framework.RTF;
using FrameworkBO.FormattingTemplates;
using System;
using TXTextControl;

namespace cyviRix.FrameworkBO.FND
{
    public class DpnOrderActionServer
    {
        /// <summary>
        /// The reason is always Referral. Recipient name and description are set only when the uid
        /// is non-empty and the person has an address with full address text; otherwise they stay
        /// unset. Line breaks in the address become two spaces, so the description stays on one
        /// line.
        /// </summary>
        private static DisclosureReasonData CcdDisclosureReason(ObjectContext objectContext, Guid recipientUid)
        {
            string recipientName = string.Empty;
            string recipientDescription = string.Empty;
            if (recipientUid != Guid.Empty)
            {
                Person recipient = new PersonFactory(objectContext).FindObject(recipientUid);

                if ((recipient != null) && (recipient.Address1 != null) && (recipient.Address1.FullAddress != null))
                {
                    recipientName = recipient.FullNameFormal;
                    recipientDescription = (recipientName + " Address: " + recipient.Address1.FullAddress.Replace("\r\n", "  "));
                }
            }
            DisclosureReasonData data = new DisclosureReasonData()
            {
                Reason = "Referral"
            };
            if (!string.IsNullOrEmpty(recipientName))
            {
                data.RecipientName = recipientName;
            }
            if (!string.IsNullOrEmpty(recipientDescription))
            {
                data.RecipientDescription = recipientDescription;
            }
            data.ReasonUid = SystemGuid.ListDisclosureReasonReferral;
            if (recipientUid != Guid.Empty)
            {
                data.RecipientUid = recipientUid;
            }
            return data;
        }

        /// <summary>
        /// Throws DeveloperException when no Person matches, and uses the first match otherwise.
        /// The reason is built with Guid.Empty, so it never carries a recipient.
        /// </summary>
        private static void CreateRecordDisclosureAudit(ObjectContext objectContext, CurrentUserDto user, Guid personUid, Guid visitUid, string documentName, RecordDisclosureAuditBase.DisclosureTypes disclosureType, RecordDisclosureAuditBase.DisclosureMethods disclosureMethod)
        {
            PersonFactory pFactory = new PersonFactory(objectContext);
            IEntityObjectList<Person> pList = pFactory.Find("PersonUid={0}", new object[] { personUid });
            if (pList.Count <= 0)
            {
                throw new DeveloperException("No Person entry found for " + personUid + ".  Exception thrown by CreateRecordDisclosureAudit.");
            }
            Person p = pList[0];
            RecordDisclosureAuditCreationData data = new RecordDisclosureAuditCreationData(user.UserUid, user.Login)
            {
                PatientUid = personUid,
                DisclosureMethod = disclosureMethod,
                DisclosureType = disclosureType,
                VisitUid = visitUid,
                DocumentName = documentName
            };
            DisclosureReasonData obj1 = CcdDisclosureReason(objectContext, Guid.Empty);
            data.SetDisclosureReason(obj1);
            data.FillInDisclosureDescription(p, null);
            IRecordDisclosureAuditCreator creator = new RecordDisclosureAuditCreator();
            creator.CreateAudit(objectContext, data);
        }

        /// <summary>
        /// Returns an empty string without a visit procedure, an RTF message for an unsupported
        /// root type, and null when no root id is found. Otherwise it returns the trimmed saved
        /// document.
        /// </summary>
        public static string GenerateFormattingTemplate(ListFormattingTemplate formattingTemplate,
                                                        TXTextControl.StringStreamType streamType,
                                                        VisitProcedure visitProcedure,
                                                        IChartAccessUtilities cau,
                                                        ObjectContext childContext,
                                                        bool generateFromLocalContext,
                                                        CurrentUserDto user)
        {
            if (visitProcedure == null)
            {
                return string.Empty;
            }
            Guid rootObjectUid = Guid.Empty;
            // With no template or no root type the switch is skipped. rootObjectUid then stays
            // empty and the method returns null below, so formattingTemplate is never dereferenced
            // while null.
            if ((formattingTemplate != null) && (formattingTemplate.RootObjectType != null))
            {
                switch (formattingTemplate.RootObjectType)
                {
                    case "Visit":
                        rootObjectUid = visitProcedure.VisitUid;
                        break;

                    case "Patient":
                        rootObjectUid = visitProcedure.Visit.PatientUid;
                        break;

                    case "VisitProcedure":
                        rootObjectUid = visitProcedure.VisitProcedureUid;
                        break;

                    case "ObservationOrder":
                        // Only the first linked observation order is used. With none linked, the
                        // uid stays empty and the result is null.
                        if (visitProcedure.ObservationOrderVisitProcedure.Count > 0)
                        {
                            rootObjectUid = visitProcedure.ObservationOrderVisitProcedure[0].ObservationOrderUid;
                        }
                        break;

                    default:
                        return RTF.Text2Rtf("DPN does not support Content Origin of " + formattingTemplate.RootObjectType + ".\n(Supported Content Origins are Patient, Visit, VisitProcedure and Observation Order)");
                }
            }
            if (rootObjectUid == Guid.Empty)
            {
                return null;
            }
            formattingTemplate.ParseTemplateParameters();
            Guid attendingProviderUid = Guid.Empty;
            // The attending provider comes from the first patient referral's provider
            // relationship. It stays Guid.Empty when there is no referral or no relationship.
            if (visitProcedure.PatientReferralVisitProcedure.Count > 0)
            {
                attendingProviderUid = visitProcedure.PatientReferralVisitProcedure[0].PatientProviderRelationship?.ProviderUid ?? Guid.Empty;
            }
            using (PrmServerTextControl tx = new PrmServerTextControl())
            {
                tx.Create();
                // Restricted patient items are attached to the interpreter before any Interpret
                // call.
                TemplateInterpreter factory = new TemplateInterpreter
                {
                    RestrictedPatientItems = cau.GetRestrictedPatient(visitProcedure.Visit.PatientUid)
                };

                // Only the local-context overload receives childContext. The header lookup and the
                // audit below use childContext on both paths.
                if (generateFromLocalContext)
                {
                    factory.Interpret(childContext, formattingTemplate, rootObjectUid, tx, attendingProviderUid);
                }
                else
                {
                    factory.Interpret(formattingTemplate, rootObjectUid, tx, attendingProviderUid);
                }

                // A header is added only when the header template loads and its root type is
                // Patient or Visit. Any other root type silently adds nothing. Page number
                // placement and style come from the main template.
                if (formattingTemplate.HeaderTemplateUid != Guid.Empty)
                {
                    ListFormattingTemplate headerTemplate = childContext.GetObjectFromTable<ListFormattingTemplate>(formattingTemplate.HeaderTemplateUid, ObjectContext.LoadRules.SystemDefinedTypes);
                    if (headerTemplate != null)
                    {
                        if (headerTemplate.RootObjectType == "Patient")
                        {
                            factory.InterpretHeader(headerTemplate, visitProcedure.Visit.PatientUid, tx, formattingTemplate.PageNumberLocation, formattingTemplate.PageNumberStyle, true, null);
                        }
                        else if (headerTemplate.RootObjectType == "Visit")
                        {
                            factory.InterpretHeader(headerTemplate, visitProcedure.Visit.VisitUid, tx, formattingTemplate.PageNumberLocation, formattingTemplate.PageNumberStyle, true, null);
                        }
                    }
                }
                string templateResultRtf;
                tx.Save(out templateResultRtf, streamType);
                templateResultRtf = templateResultRtf.Trim();

                // The template is audited as Consult only when QualifiesAsClinicalSummary is
                // stored and true; a DB-null or false value gives Export. The null check runs
                // first, so the flag is read only when a value exists.
                RecordDisclosureAuditBase.DisclosureTypes disclosureType = (!formattingTemplate.IsDBNullValue("QualifiesAsClinicalSummary") && formattingTemplate.QualifiesAsClinicalSummary) ? RecordDisclosureAuditBase.DisclosureTypes.Consult : RecordDisclosureAuditBase.DisclosureTypes.Export;
                CreateRecordDisclosureAudit(childContext, user, visitProcedure.Visit.PatientUid, visitProcedure.VisitUid, formattingTemplate.Name, disclosureType, RecordDisclosureAuditBase.DisclosureMethods.Screen);

                return templateResultRtf;
            }
        }
    }
}
