/*
 * Returns fixed lists of service codes for a visit. Both methods read the visit's Account. When
 * IsMain is true they return five hard-coded codes, with different sets for performed and ordered
 * services. Otherwise they return null.
 */
using System;
using ApplicationServer.Interfaces;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.AddIns
{
    public class AddInSampleServerVisitProcedure : IServerAddInVisitProcedure
    {
        #region IServerAddInVisitProcedure Members

        public string[] GetServicesPerformed(ObjectContext objectContext, Visit visit, Guid addInUid)
        {
            //Do your list functions here and return it
            Patient patient = visit.Patient;
            // A visit whose Account is null makes the IsMain read below throw a
            // NullReferenceException.
            Account account = visit.Account;
            if (account.IsMain == true)
            {
                return new[] { "99211", "99212", "99213", "99214", "99215" };
            }
            return null;
        }

        public string[] GetServicesOrdered(ObjectContext objectContext, Visit visit, Guid addInUid)
        {
            //Do your list functions here and return it
            Patient patient = visit.Patient;
            Account account = visit.Account;
            if (account.IsMain == true)
            {
                return new[] { "99201", "99202", "99203", "99204", "99205" };
            }
            return null;
        }

        #endregion
    }
}
