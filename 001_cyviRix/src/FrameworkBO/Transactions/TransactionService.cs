/*
 * Tracks the ServerTransactions started during one HTTP request in a list kept in the request's
 * Properties, so every service built over the same request shares it. Lookups return the latest
 * started transaction that is neither completed nor disposed, and Dispose disposes each tracked
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Neo.Core;

namespace FrameworkBO.Transactions
{
    public class TransactionService : ITransactionService, IDisposable
    {
        private const string OngoingTransactionKey = "OngoingTransactions";
        private readonly HttpRequestMessage _request;

        /// <summary>
        /// Creates the list on first access and stores it on the request, so later reads return
        /// that same list.
        /// </summary>
        private IList<ServerTransaction> Transactions
        {
            get
            {
                if (!_request.Properties.ContainsKey(OngoingTransactionKey))
                {
                    _request.Properties[OngoingTransactionKey] = new List<ServerTransaction>();
                }
                return _request.Properties[OngoingTransactionKey] as IList<ServerTransaction>;
            }
        }

        public TransactionService(HttpRequestMessage request)
        {
            _request = request;
        }

        public ServerTransaction StartTransaction(Guid transactionId, ObjectContext baseObjectContext)
        {
            var transaction = new ServerTransaction(baseObjectContext)
            {
                TransactionId = transactionId
            };
            Transactions.Add(transaction);
            return transaction;
        }


        public void Dispose()
        {
            // ServerTransaction.Dispose skips transactions already disposed, so their contexts are
            // not disposed a second time here.
            foreach (var transaction in Transactions)
            {
                transaction.Dispose();
            }
        }

        public ServerTransaction GetCurrentRunningTransaction()
        {
            // LastOrDefault picks the most recently started match: with A then B open, B is
            // returned until it completes or is disposed, then A, and null once none remain.
            return Transactions.LastOrDefault(x => !x.IsCompleted && !x.IsDisposed);
        }

        public ServerTransaction GetRunningTransaction(Guid transactionId)
        {
            return Transactions.LastOrDefault(x => x.TransactionId == transactionId && !x.IsCompleted && !x.IsDisposed);
        }
    }
}
