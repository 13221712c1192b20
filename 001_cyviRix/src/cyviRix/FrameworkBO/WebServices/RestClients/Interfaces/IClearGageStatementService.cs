/*
 * Declares statement-batch operations that each run against a Neo ObjectContext: one builds a
 * ClearGageStatementCreationDto from a request, and two take one.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
    using Neo.Core;

    public interface IClearGageStatementService
    {
        ClearGageStatementCreationDto CreateBatchFromExternalIds(ObjectContext objectContext, ClearGateStatementRequest request);

        void CreateBatch(ObjectContext objectContext, ClearGageStatementCreationDto statement);

        /// <summary>
        /// Takes the same DTO type that CreateBatchFromExternalIds returns.
        /// </summary>
        void CompleteBatch(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto);
    }
}
