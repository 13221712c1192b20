/*
 * Declares a merge of an original item with a new item, each given by uid and name, along with
 * user, machine and cache-machine-to-exclude values; returns bool.
 */
using System;

using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Util.ImportExport
{
    public interface IMerge
    {
        bool MergeItem( IDBContext dbContext, string businessObject
            , Guid originalUid, string originalName, Guid newUid, string newName
            , Guid userUid, string machineName, Guid cacheMachineUidToExclude );
    }
}
