/*
 * Database context for web API calls: the device id becomes the client machine name, and the
 * server and database names go to the DBContext base. It adds settable audit and retry properties
 * that implement IDataStoreContext and IDBContext.
 */
using System;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.MobileNeo
{
    public class WebApiDataStoreContext : DBContext, IDataStoreContext
    {
        #region IDataStoreContext Members
        public Guid LastModifiedByUid { get; set; }

        public string ClientMachineName { get; set; }

        public WebApiDataStoreContext(string deviceId, string dbServer, string db)
            : base(dbServer, db)
        {
            this.ClientMachineName = deviceId;
        }

        /// <summary>
        /// Reads and writes the base class Server property, so DBServer and Server always hold the
        /// same value.
        /// </summary>
        public string DBServer { get { return this.Server; } set { this.Server = value; } }
        #endregion

        #region IDBContext Members


        public string AuditDescription { get; set; }

        public Guid AuditPatientUid { get; set; }

        public AuditModes AuditMode { get; set; }

        public bool DisableRetry { get; set; }
        #endregion
    }
}
