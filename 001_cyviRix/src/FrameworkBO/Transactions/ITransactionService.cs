/*
 * Starts server transactions on a base object context and looks up running ones, either by id or
 * as the current one.
 */
using Neo.Core;
using System;

namespace FrameworkBO.Transactions
{
    public interface ITransactionService
    {
        ServerTransaction StartTransaction(Guid transactionId, ObjectContext baseObjectContext);

        ServerTransaction GetRunningTransaction(Guid transactionId);

        ServerTransaction GetCurrentRunningTransaction();
    }
}
