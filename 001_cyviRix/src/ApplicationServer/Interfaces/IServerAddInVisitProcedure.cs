using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// A server add-in that names the procedure codes offered for a visit: those performed and those ordered (null: no list).
    /// </summary>
    public interface IServerAddInVisitProcedure
    {
        string[] GetServicesPerformed(ObjectContext objectContext, Visit visit, Guid addInUid);

        string[] GetServicesOrdered(ObjectContext objectContext, Visit visit, Guid addInUid);
    }
}
