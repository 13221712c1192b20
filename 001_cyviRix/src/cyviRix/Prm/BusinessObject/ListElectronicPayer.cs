/*
 * Electronic payer list entry. It holds a Guid key, a Name, an ExternalID, a payer organisation ID
 * and the Guid of the claim clearing house it belongs to. The file declares no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListElectronicPayer : EntityObject
    {
        public Guid ListElectronicPayerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ClaimClearingHouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PayerOrgID { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
