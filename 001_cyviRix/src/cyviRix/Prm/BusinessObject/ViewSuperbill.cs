/*
 * Exposes a superbill view row: its Uid and status, the claiming and referring provider names, an
 * external ID and notes. The provider names are plain strings here, so there is no related object
 * to navigate to.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSuperbill : EntityObject
    {
        public string ClaimingProviderName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ReferingProviderName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SuperbillStatusName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SuperbillStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
