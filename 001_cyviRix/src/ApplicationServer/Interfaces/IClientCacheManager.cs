/*
 * Declares a WCF contract taking a database context and machine name. It covers setup with cache
 * tables and parent objects, reads of table data, views by name and filter rows, and row limits.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// The master server's service that cache servers read table changes, views and filter rows from.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IClientCacheManager
    {
        [OperationContract]
        long Initialize(IDBContext context, string machineName, ICacheTable[] cacheTables, Dictionary<string, List<object>> parentObjects);

        /// <summary>
        /// The list comes back in the reply as an out value alongside the bool result.
        /// </summary>
        [OperationContract]
        bool GetCacheTableData(out List<ICacheTableValues> ctvs);

        [OperationContract]
        Dictionary<string, string> GetViews(IDBContext context, string machineName, string[] views);

        [OperationContract]
        IPrmDataSetSerializer GetFilterRows(IDBContext context, string machineName, ICacheTable[] tables, Guid filterUid);

        [OperationContract]
        void SetMaxRows(int maxRows, int maxRowToFetchFromSql);
    }
}
