/*
 * Extension methods on ObjectContext in two groups. The first is fluent setters that store audit
 * settings in the context's ExtendedProperties under fixed keys and return the same context for
 * chaining. The second is typed fetch helpers that look up the entity map for T, build a qualifier
 * on its primary key column and run a FetchSpecification. The setters only write values; whatever
 * reads those keys later decides what they mean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace FrameworkBO.MobileNeo
{    
    public static class ObjectContextExtensions
    {        
        /// <summary>
        /// Shorthand that turns read auditing on and records the description in one call.
        /// </summary>
        public static ObjectContext AuditReads(this ObjectContext oc, string description)
        {
            return AuditReads(oc, true, description);
        }
        
        public static ObjectContext AuditWorkstation(this ObjectContext oc, string workstation)
        {
            oc.ExtendedProperties["AuditWorkstation"] = workstation;

            return oc;
        }
        
        /// <summary>
        /// Writes both the AuditReads flag and AuditDescription, so passing false still overwrites
        /// any earlier description.
        /// </summary>
        public static ObjectContext AuditReads(this ObjectContext oc, bool auditReads, string description)
        {
            oc.ExtendedProperties["AuditReads"] = auditReads;
            
            AuditDescription(oc, description);

            return oc;
        }
        
        public static ObjectContext AuditDescription(this ObjectContext oc, string description)
        {
            oc.ExtendedProperties["AuditDescription"] = description;

            return oc;
        }
        
        public static ObjectContext AuditPatientId(this ObjectContext oc, Guid patientUid)
        {
            oc.ExtendedProperties["AuditPatientUid"] = patientUid;

            return oc;
        }
        
        public static ObjectContext NoAudit(this ObjectContext oc)
        {
            return NoAudit(oc, true);
        }
        
        public static ObjectContext NoAudit(this ObjectContext oc, bool noAudit)
        {
            oc.ExtendedProperties["NoAudit"] = noAudit;

            return oc;
        }
        
        /// <summary>
        /// Fetches at most one row: FetchLimit 1 caps the query, and FirstOrDefault returns
        /// default(T) when nothing matches. The id is passed as a format argument to
        /// Qualifier.Format, not concatenated into the text.
        /// </summary>
        public static T GetFirstById<T>(this ObjectContext oc, Guid id)
            where T : IEntityObject
        {
            var entity = ObjectContext.EntityMapFactory.GetMap(typeof(T), true);

            var fetchSpec = new FetchSpecification(entity)
            {
                Qualifier = Qualifier.Format(entity.PrimaryKeyColumn + " = {0}", id),
                FetchLimit = 1
            };

            var obj = oc.GetObjects<T>(fetchSpec).FirstOrDefault();

            return obj;
        }
        
        /// <summary>
        /// Unlike GetObjects with keys, this builds a plain DynamicQualifier and passes a Guid
        /// array. ToArray enumerates ids once and throws if ids is null. Cast&lt;T&gt; is deferred,
        /// so each cast runs only as the caller enumerates.
        /// </summary>
        public static IEnumerable<T> GetAllById<T>(this ObjectContext oc, IEnumerable<Guid> ids, params string[] spans)
        {
            var entity = ObjectContext.EntityMapFactory.GetMap(typeof(T), true);

            var qualifier = new DynamicQualifier();
            qualifier.AppendInCondition(entity.PrimaryKeyColumn, ids.ToArray());

            var fetchSpec = new FetchSpecification(entity)
            {
                Qualifier = qualifier.Qualifer,
                Spans = spans
            };

            var objs = oc.GetObjects(fetchSpec, false, GetObjectsRules.ReturnAll, -1).Cast<T>();

            return objs;
        }
        
        /// <summary>
        /// Runs a caller-built qualifier, such as FluentDynamicQualifier.Qualifier, against T's
        /// entity map with no spans.
        /// </summary>
        public static IEnumerable<T> GetObjects<T>(this ObjectContext oc, Qualifier qualifier)
        {
            var entity = ObjectContext.EntityMapFactory.GetMap(typeof(T), true);

            var fetchSpec = new FetchSpecification(entity)
            {
                Qualifier = qualifier
            };

            var objs = oc.GetObjects(fetchSpec, false, GetObjectsRules.ReturnAll, -1).Cast<T>();

            return objs;
        }
        
        /// <summary>
        /// Same primary-key lookup as GetFirstById, but built with FluentDynamicQualifier and an
        /// explicit EqualTo comparison. The spans are passed through, and the single-object
        /// GetObject&lt;T&gt; overload does the fetch.
        /// </summary>
        public static T GetObject<T>(this ObjectContext oc, Guid pkId, params string[] spans)
            where T : IEntityObject
        {
            var entity = ObjectContext.EntityMapFactory.GetMap(typeof(T), true);

            var qualifier = new FluentDynamicQualifier();
            qualifier.AppendCondition(entity.PrimaryKeyColumn, DynamicQualifier.ComparisonType.EqualTo, pkId);


            var fetchSpec = new FetchSpecification(entity)
            {
                Qualifier = qualifier.Qualifier,
                Spans = spans
            };

            var obj = oc.GetObject<T>(fetchSpec);

            return obj;
        }
        
        public static IEnumerable<T> GetObjects<T>(this ObjectContext oc, IEnumerable<Guid> pkIds, params string[] spans)
            where T : IEntityObject
        {
            var entity = ObjectContext.EntityMapFactory.GetMap(typeof(T), true);

            var qualifier = new FluentDynamicQualifier();
            // A null key set is passed on as null instead of failing here. A non-null set is
            // copied into a List so that the IList overload of AppendInCondition is used.
            qualifier.AppendInCondition(entity.PrimaryKeyColumn, pkIds == null ? null : pkIds.ToList());

            var fetchSpec = new FetchSpecification(entity)
            {
                Qualifier = qualifier.Qualifier,
                Spans = spans
            };

            var objs = oc.GetObjects(fetchSpec, false, GetObjectsRules.ReturnAll, -1).Cast<T>();
            return objs;
        }
    }
}
