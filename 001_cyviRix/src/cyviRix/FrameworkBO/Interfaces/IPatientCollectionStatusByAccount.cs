/*
 * Declares patient collection-status queries. One member loads ordered per-account rows through an
 * object context; the others read only that sequence. Callers load the rows first and then pass
 * the same result to each check.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Linq;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// This was created for dx automation 574503.
    /// </summary>
    /// <seealso cref="cyviRix.FrameworkBO.Interfaces.IPatientCollectionStatusByAccount" />
    public interface IPatientCollectionStatusByAccount
    {
        /// <summary>
        /// This is the source of the ordered sequence that every other member here takes as input.
        /// </summary>
        IOrderedEnumerable<AR_ViewPatientCollectionStatusByAccount> GetPatientCollectionStatusByAccount(ObjectContext objectContext,
    Guid patientUid);

        bool HasArpBalace(IOrderedEnumerable<AR_ViewPatientCollectionStatusByAccount> statusByAccounts);

        bool AreAnyAccountsInCollections(IOrderedEnumerable<AR_ViewPatientCollectionStatusByAccount> statusByAccounts);


        string GetCollectionStatusAllAccounts(IOrderedEnumerable<AR_ViewPatientCollectionStatusByAccount> statusByAccounts);

        string GetCollectionAlertStatusAllAccounts(IOrderedEnumerable<AR_ViewPatientCollectionStatusByAccount> statusByAccounts);

    }
}
