/*
 * Holds one hospital-round row: the round's Uid, an external type, an inactive flag, the patient's
 * name and the service site.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewHospitalRound : EntityObject
    {
        public Guid HospitalRoundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ExternalTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Inactive is a plain bool, so a row cannot leave it unset.
        /// </summary>
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string PatientName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
