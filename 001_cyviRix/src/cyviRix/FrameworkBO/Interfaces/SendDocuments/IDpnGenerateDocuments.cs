/*
 * Generates DPN documents for a visit procedure from an order action XML and a referral key,
 * returning a Guid in a CommandResult.
 */
using System;
using System.Xml;
using AppService.Core.Models.FND.DPN;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Util.ChartAccess;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.SendDocuments
{
    using Framework.Context;
    using Prm.BusinessObject;

    public interface IDpnGenerateDocuments
    {
        CommandResult<Guid> GenerateDocuments(VisitProcedure visitProcedure, ObjectContext objectContext, PatientReferralKey patientReferralKey, XmlDocument visitProcedureOrderActionXml);

        /// <summary>
        /// This send-document variant also takes the order action object, the current user and
        /// restricted patient data.
        /// </summary>
        CommandResult<Guid> GenerateDocumentsForSendDocument(VisitProcedure visitProcedure, ObjectContext objectContext, PatientReferralKey patientReferralKey, XmlDocument visitProcedureOrderActionXml, VisitProcedureOrderAction visitProcedureOrderAction, CurrentUserDto currentUSer, RestrictedPatient restrictedPatient);
    }
}
