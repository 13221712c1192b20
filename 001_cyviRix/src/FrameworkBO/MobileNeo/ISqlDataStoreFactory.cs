/*
 * Builds a Neo data store for an optional user, device, database context and component.
 */
using cyviRix.Framework.Context;
using Neo.Core;
using System;

namespace FrameworkBO.MobileNeo
{
    public interface ISqlDataStoreFactory
    {
        IDataStore CreateSqlDataStore(Guid? userId, string deviceId, DBContext dbContext, string applicationComponent);
    }
}
