/*
 * Turns a visit procedure's order-action XML into generated patient attachments. Both public
 * methods collect GUIDs from fixed XPath element names into one list. They fail with a
 * CommandResult when that list is empty, and otherwise convert the uids to FormattingModelCDA
 * objects. These go to the injected IPatientAttachmentGenerator, whose result is returned
 * unchanged. GenerateDocuments also resolves a provider from the patient referral, while
 * GenerateDocumentsForSendDocument passes the current user, order action and restricted-patient
 * items instead.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;
using AppService.Core.Models.FND.DPN;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.ViewFindFormattingModelCDA;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Services.DocumentGeneration.DPN
{
    public class DpnGenerateDocuments : IDpnGenerateDocuments
    {
        /// <summary>
        /// Injected through the constructor; both methods delegate the actual document generation
        /// to it.
        /// </summary>
        private readonly IPatientAttachmentGenerator patientAttachmentGenerator;
        
        public DpnGenerateDocuments(IPatientAttachmentGenerator patientAttachmentGenerator)
        {
            this.patientAttachmentGenerator = patientAttachmentGenerator;
        }

        public CommandResult<Guid> GenerateDocuments(VisitProcedure visitProcedure, ObjectContext objectContext, PatientReferralKey patientReferralKey, XmlDocument visitProcedureOrderActionXml)
        {
            var providerUid = Guid.Empty;
            // A provider is looked up only for a referral key with a non-empty uid. Otherwise, or
            // when the referral has no provider relationship, Guid.Empty is passed on.
            if (patientReferralKey != null && patientReferralKey.PatientReferralUid != Guid.Empty)
            {
                var patientReferral = new PatientReferralFactory(objectContext).FindObject(patientReferralKey.PatientReferralUid);

                providerUid = patientReferral.PatientProviderRelationship?.ProviderUid ?? Guid.Empty;
            }

            var cdaSectionUids = new List<Guid>();
            // The "//" prefix matches OrderAction elements at any depth. Empty elements are
            // skipped, but text that is not a GUID makes the Guid constructor throw
            // FormatException.
            var orderActionCdaSectionUids = visitProcedureOrderActionXml.SelectNodes("//OrderAction/CDASectionUid");
            if (orderActionCdaSectionUids != null)
            {
                foreach (XmlNode xmlNode in orderActionCdaSectionUids)
                {
                    if (!string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        cdaSectionUids.Add(new Guid(xmlNode.InnerText));
                    }
                }
            }

            // Formatting model uids are appended after the CDA section uids in the same list, and
            // duplicates are kept.
            var formattingTemplateUids = visitProcedureOrderActionXml.SelectNodes("//OrderAction/FormattingModelCDAUid");
            foreach (XmlNode xmlNode in formattingTemplateUids)
            {
                if (!string.IsNullOrEmpty(xmlNode.InnerText))
                {
                    cdaSectionUids.Add(new Guid(xmlNode.InnerText));
                }
            }

            // Fails only when neither element kind yields a uid; for example, XML with an empty
            // CDASectionUid and no FormattingModelCDAUid returns this failure.
            if (!cdaSectionUids.Any())
            {
                return CommandResult.Failure<Guid>("Unable to Generate Document - CDA Section or Formatting Model CDA (CdsSection) is missing");
            }

            var formattingModelCdas = FormattingModelCDA.CreateFromFormattingTemplateUids(objectContext, cdaSectionUids);

            // The patient, visit and visit procedure uids come from the visit procedure, and the
            // provider comes from the referral lookup above.
            var result = patientAttachmentGenerator.GenerateDocumentsFromFormattingModelOrCdaSection(objectContext,
                "Generated Document",
                formattingModelCdas,
                SystemGuid.AttachmentTypeGeneratedDocument,
                patientReferralKey,
                visitProcedure.Visit.PatientUid,
                visitProcedure.VisitUid,
                visitProcedure.VisitProcedureUid,
                providerUid,
                Guid.Empty,
                null,
                null);
            return result;
        }

        /// <summary>
        /// Collects uids the same way as GenerateDocuments, but from DefaultFormattingModelCDAUid
        /// and FormattingModelCDAUid elements, and does no provider lookup. The referral key,
        /// current user, order action and restricted-patient items go to the by-visit-procedure
        /// generator.
        /// </summary>
        public CommandResult<Guid> GenerateDocumentsForSendDocument(VisitProcedure visitProcedure, ObjectContext objectContext, PatientReferralKey patientReferralKey, XmlDocument visitProcedureOrderActionXml, 
                                                                                    VisitProcedureOrderAction visitProcedureOrderAction, CurrentUserDto currentUser, RestrictedPatient restrictedPatient)
        {
            var defaultFormattingModelCdaUids = new List<Guid>();
            var defaultOrderActionDefaultFormattingModelCdaUids = visitProcedureOrderActionXml.SelectNodes("//OrderAction/DefaultFormattingModelCDAUid");
            if (defaultOrderActionDefaultFormattingModelCdaUids != null)
            {
                foreach (XmlNode xmlNode in defaultOrderActionDefaultFormattingModelCdaUids)
                {
                    if (!string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        defaultFormattingModelCdaUids.Add(new Guid(xmlNode.InnerText));
                    }
                }
            }

            // Order-level formatting model uids are appended after the default ones; empty
            // elements are skipped and duplicates are kept.
            var orderFormattingModelCdaUids = visitProcedureOrderActionXml.SelectNodes("//OrderAction/FormattingModelCDAUid");
            foreach (XmlNode xmlNode in orderFormattingModelCdaUids)
            {
                if (!string.IsNullOrEmpty(xmlNode.InnerText))
                {
                    defaultFormattingModelCdaUids.Add(new Guid(xmlNode.InnerText));
                }
            }
            // Fails only when both element kinds yield no uid, so the generator is never called
            // with an empty list.
            if (!defaultFormattingModelCdaUids.Any())
            {
                return CommandResult.Failure<Guid>("Unable to Generate Document for Send Document - CDA Section or Formatting Model CDA (CdsSection) is missing");
            }

            var formattingModelCdas = FormattingModelCDA.CreateFromFormattingTemplateUids(objectContext, defaultFormattingModelCdaUids);

            var result = patientAttachmentGenerator.GenerateDocumentsFromFormattingModelOrCdaSectionByVisitProcedure(objectContext,
                "Generated Document",
                formattingModelCdas,
                SystemGuid.AttachmentTypeGeneratedDocument,
                patientReferralKey,
                visitProcedure.Visit.PatientUid,
                visitProcedure.VisitUid,
                currentUser,
                visitProcedureOrderAction,
                Guid.Empty,
                null,
                null,
                restrictedPatient);
            return result;
        }

    }
}
