/*
 * Starts a server transaction from a transaction id and a description.
 */
using System;

namespace FrameworkBO.Transactions
{
    public interface ITransactionRunner
    {
        ServerTransaction StartTransaction(Guid transactionId, string transactionDescription);
    }
}
