/*
 * Small entity types and factories for the object-context tests. Every property reads and writes
 * through the entity's GetValue and SetValue, and each relation is resolved through the key column
 * it names.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Tests.Neo
{
    // Small entities in the one entity form, for the Neo tests only.
    public class TPatient : EntityObject
    {
        public Guid TPatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public int Age { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime? BirthDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        /// <summary>
        /// Both to-many lists find the rows whose TPatientUid column equals this patient's key.
        /// </summary>
        public IEntityObjectList<TVisit> TVisitPatient { get { return GetRelatedObjects<TVisit>("TPatientUid"); } }
        public IEntityObjectList<TErrorLog> TErrorLogPatient { get { return GetRelatedObjects<TErrorLog>("TPatientUid"); } }
    }

    public class TVisit : EntityObject
    {
        public Guid TVisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid? TPatientUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public decimal Fee { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// Setting Patient writes the related patient's key into TPatientUid, and getting it looks
        /// the patient up by that column.
        /// </summary>
        public TPatient Patient { get { return GetRelatedObject<TPatient>("TPatientUid"); } set { SetRelatedObject("TPatientUid", value); } }
    }

    public enum TStatus
    {
        Waiting = 1,
        Done = 2
    }

    // Key not named <ClassName>Uid; enum and nullable enum columns; a typed relation class.
    public class TErrorLog : EntityObject
    {
        public Guid LogUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid? TPatientUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public TStatus Status { get { return GetValue<TStatus>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable enum column that reads as null until a value is set.
        /// </summary>
        public TStatus? LastStatus { get { return GetValue<TStatus?>(); } set { SetValue(value); } }
    }

    /// <summary>
    /// Typed list class for TErrorLog relations, which the tests request by name through
    /// GetProperty.
    /// </summary>
    public class TErrorLogRelation : RelatedObjectList<TErrorLog> { }

    public class TPatientFactory : ObjectFactory<TPatient>
    {
        public TPatientFactory(ObjectContext context) : base(context) { }
    }

    public class TVisitFactory : ObjectFactory<TVisit>
    {
        public TVisitFactory(ObjectContext context) : base(context) { }
    }
}
