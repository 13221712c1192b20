/*
 * Reads statement batch details and can conditionally clear a detail's completion status.
 */
using System;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces {
   public interface IStatementBatchDetailRepository : IRepositoryBase {
      StatementBatchDetailDto Read(Guid batchProcessDetailUid);

      /// <summary>
      /// The status is cleared only when the detail meets the portal-only condition that the method
      /// name states.
      /// </summary>
      void ClearCompletionStatusIfPortalOnly(Guid statementBatchDetailUid);
   }
}
