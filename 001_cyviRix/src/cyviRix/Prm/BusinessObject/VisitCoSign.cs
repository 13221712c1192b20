/*
 * Records a co-sign request on a visit: the Person who must co-sign, the ProviderSignature used,
 * when it was forwarded and its approval state. VisitCoSignFactory creates instances in an
 * ObjectContext. Cosign and CosignSignature resolve through the CosignUid and CosignSignatureUid
 * columns, which the Guid properties also expose.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitCoSign : EntityObject
    {
        public Guid CompletedUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CosignSignatureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CosignUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ForwardDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public IsApproveds IsApproved { get { return GetValue<IsApproveds>(); } set { SetValue(value); } }
        public bool IsCompleted { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsMessage { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Person Cosign { get { return GetRelatedObject<Person>("CosignUid"); } set { SetRelatedObject("CosignUid", value); } }
        public ProviderSignature CosignSignature { get { return GetRelatedObject<ProviderSignature>("CosignSignatureUid"); } set { SetRelatedObject("CosignSignatureUid", value); } }
        /// <summary>
        /// IsApproved is read and written as this enum, so each state is tied to its explicit
        /// number: Approved is 0 and Waiting is 2. Renumbering a member would change how values
        /// already held are read.
        /// </summary>
        public enum IsApproveds { Approved = 0, Approver = 1, Waiting = 2, Sent = 3, Incompleted = 4 }
    }

    public class VisitCoSignFactory : ObjectFactory<VisitCoSign>
    {
        public VisitCoSignFactory(ObjectContext context) : base(context) { }
    }
}
