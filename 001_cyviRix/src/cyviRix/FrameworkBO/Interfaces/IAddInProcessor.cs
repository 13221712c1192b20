using System;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// A server-side processor that an add-in runs for one record.
    /// </summary>
    public interface IAddInProcessor
    {
        /// <summary>
        /// Processes the record <paramref name="uid"/> of <paramref name="tableName"/> and returns the add-in's result.
        /// </summary>
        object Process(ListAddIn addIn, IDBContext dbContext, string tableName, Guid uid);
    }
}
