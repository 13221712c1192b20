/*
 * Holds one ObjectContext as a unit of work under a transaction id. CompleteTransaction saves its
 * changes and marks it completed, child contexts are derived from it through ObjectContextFactory,
 * and Dispose disposes it once. TransactionService reads IsCompleted and IsDisposed to find
 * transactions still running.
 */
using FrameworkBO.MobileLogging;
using Neo.Core;
using System;

namespace FrameworkBO.Transactions
{
    public class ServerTransaction : IDisposable
    {
        private readonly IMobileLog _logger = MobileLogger.Current;

        public ServerTransaction(ObjectContext objectContext)
        {
            this.ObjectContext = objectContext;
        }

        public Guid TransactionId { get; set; }

        public bool IsCompleted { get; private set; }

        private ObjectContext ObjectContext { get; set; }

        public bool IsDisposed { get; private set; }

        public void CompleteTransaction()
        {
            try
            {
                // IsCompleted is set only after SaveChanges returns, so a failed save leaves the
                // transaction counted as running. A NeoException is logged with the id and
                // rethrown; other exceptions pass through without logging.
                this.ObjectContext.SaveChanges(true, 30);
                this.IsCompleted = true;
            }
            catch (NeoException ex)
            {
                this._logger.Error("There was an exception saving object context changes for transaction {0}.  Exception was: {1}", new object[] { this.TransactionId, ex.Message });
                throw ex;
            }
        }

        public ObjectContext GetChildContext(string componentDescription)
        {
            return cyviRix.Framework.NeoWrapper.ObjectContextFactory.CreateChildContext(this.ObjectContext, "ChildContext:" + componentDescription);
        }

        public ObjectContext GetChildContextCopy(string componentDescription)
        {
            return cyviRix.Framework.NeoWrapper.ObjectContextFactory.CreateChildContextCopy(this.ObjectContext, "ChildContext:" + componentDescription);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The IsDisposed guard means repeated Dispose calls dispose the context only once.
            if (!IsDisposed && disposing)
            {
                this.ObjectContext.Dispose();
                this.IsDisposed = true;
            }
        }
    }
}
