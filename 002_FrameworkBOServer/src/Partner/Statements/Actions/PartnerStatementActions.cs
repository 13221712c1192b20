/*
 * Enumerates the partner statement steps that a dispatcher can perform. Undefined is 0, so an
 * unset value names no step.
 */
using System.Security.AccessControl;

namespace FrameworkBO.Server.Partner.Statements.Actions
{
    public enum PartnerStatementActions
    {
        Undefined = 0,
        BatchCreator,
        GenerateSummaryAndDetails,
        GenerateDetails,
        CreateAttachments,
        ResultRetriever,
        SendToPartner,
        Completer,
        BatchDeleter
    }
}
