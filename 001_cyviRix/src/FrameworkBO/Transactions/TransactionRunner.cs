/*
 * Starts a transaction in two steps. It gets a transactional ObjectContext for the description and
 * id from the context provider, then hands it to the transaction service, which wraps it,
 * registers it and returns the ServerTransaction.
 */
using System;
using FrameworkBO.MobileNeo;

namespace FrameworkBO.Transactions
{
    public class TransactionRunner : ITransactionRunner
    {
        private readonly IDBContextProvider _dbContext;
        private readonly ITransactionService _transactionService;

        public TransactionRunner(IDBContextProvider dbContext, ITransactionService transactionService)
        {
            _dbContext = dbContext;
            _transactionService = transactionService;
        }

        public ServerTransaction StartTransaction(Guid transactionId, string transactionDescription)
        {
            var objectContext = _dbContext.GetTransactionalObjectContext(transactionDescription, transactionId);
            return _transactionService.StartTransaction(transactionId, objectContext);
        }
    }
}
