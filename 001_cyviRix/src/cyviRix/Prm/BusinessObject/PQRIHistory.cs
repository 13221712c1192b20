/*
 * Records, for one patient and visit, that a PQRI measure applied. It also keeps the numerator and
 * visit procedure keys and two flags. AutoSelected marks an automatic pick and
 * UserOverrodeAutoSelect marks a user override of that pick. PQRIHistoryFactory creates and finds
 * these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PQRIHistory : EntityObject
    {
        public Guid PQRIHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool AutoSelected { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// PQRIMeasure is resolved and set through the PQRIMeasureUid field, so the two properties
        /// describe one link.
        /// </summary>
        public ListPQRIMeasure PQRIMeasure { get { return GetRelatedObject<ListPQRIMeasure>("PQRIMeasureUid"); } set { SetRelatedObject("PQRIMeasureUid", value); } }
        public Guid PQRIMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PQRINumeratorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable, so a row may carry no expiry date.
        /// </summary>
        public DateTime? QualificationExpirationDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public bool UserOverrodeAutoSelect { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid VisitProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PQRIHistoryFactory : ObjectFactory<PQRIHistory>
    {
        public PQRIHistoryFactory(ObjectContext context) : base(context) { }
    }
}
