using System;
using System.Collections.Generic;
using System.Linq;

namespace Neo.Core
{
    /// <summary>What to fetch: the entity map, a qualifier, sort orderings and a limit.</summary>
    public interface IFetchSpecification
    {
        IEntityMap EntityMap { get; }
        Qualifier Qualifier { get; set; }
        PropertyComparer[] SortOrderings { get; set; }
        int FetchLimit { get; set; }
        string[] Spans { get; set; }
        object[] eMapArgs { get; }
        /// <summary>The primary key value when the qualifier is just "key = value", else null.</summary>
        object QualifierIsPrimaryKey { get; }
    }

    public class FetchSpecification : IFetchSpecification
    {
        public FetchSpecification() { }
        public FetchSpecification(Type type) : this(ObjectContext.EntityMapFactory.GetMap(type)) { }
        public FetchSpecification(IEntityMap entityMap) { EntityMap = entityMap; }
        public FetchSpecification(IEntityMap entityMap, Qualifier qualifier) : this(entityMap) { Qualifier = qualifier; }
        public FetchSpecification(IEntityMap entityMap, Qualifier qualifier, PropertyComparer[] sortOrderings) : this(entityMap, qualifier) { SortOrderings = sortOrderings; }

        public IEntityMap EntityMap { get; set; }
        public Qualifier Qualifier { get; set; }
        public PropertyComparer[] SortOrderings { get; set; }
        public int FetchLimit { get; set; }
        /// <summary>Relations to load with the objects; relations here are read on use, so spans only name them.</summary>
        public string[] Spans { get; set; }
        public bool NoLock { get; set; }
        public string[] IncludeLargeProperties { get; set; }
        public FetchSpecificationJoin[] Joins { get; set; }
        public string Option { get; set; }
        public object[] eMapArgs { get { return new object[0]; } }
        public object QualifierIsPrimaryKey { get { return Qualifier == null ? null : Qualifier.PrimaryKeyValue(EntityMap.PrimaryKeyColumn); } }

        /// <summary>
        /// Whether a row matches: the qualifier, and each inner join's qualifier on the row's to-one relation to the
        /// join's table (evaluated through the path "&lt;relation&gt;.&lt;column&gt;").
        /// </summary>
        public static bool Matches(IFetchSpecification fetchSpec, Func<string, object> valueOfPath)
        {
            if (fetchSpec.Qualifier != null && !fetchSpec.Qualifier.Evaluate(valueOfPath))
                return false;
            var spec = fetchSpec as FetchSpecification;
            if (spec == null || spec.Joins == null)
                return true;
            foreach (var join in spec.Joins.Where(j => !j.OuterJoin && j.Qualifier != null))
            {
                var relation = spec.EntityMap.Relations.Select(spec.EntityMap.GetRelationInfo)
                    .FirstOrDefault(r => r.Kind == RelationKind.ToOne && (r.Name == join.TableName || r.RelatedType.Name == join.TableName));
                var prefix = (relation == null ? join.TableName : relation.Name) + ".";
                if (!join.Qualifier.Evaluate(path => valueOfPath(prefix + path)))
                    return false;
            }
            return true;
        }

        public void AddSpan(string span)
        {
            Spans = (Spans ?? new string[0]).Concat(new[] { span }).ToArray();
        }

        public void AddSortOrdering(string property, SortDirection direction)
        {
            SortOrderings = (SortOrderings ?? new PropertyComparer[0]).Concat(new[] { new PropertyComparer(property, direction) }).ToArray();
        }

        public override string ToString()
        {
            return (EntityMap == null ? "" : EntityMap.TableName) + (Qualifier == null ? "" : " WHERE " + Qualifier);
        }

        /// <summary>A join to a related table, with a qualifier on that table.</summary>
        public class FetchSpecificationJoin
        {
            public FetchSpecificationJoin(string tableName, Qualifier qualifier, bool isOuterJoin)
            {
                TableName = tableName;
                Qualifier = qualifier;
                OuterJoin = isOuterJoin;
            }

            public string TableName { get; private set; }
            public Qualifier Qualifier { get; private set; }
            public bool OuterJoin { get; private set; }
        }
    }

    /// <summary>A fetch specification of T, optionally bound to the context it fetches from.</summary>
    public class FetchSpecification<T> : FetchSpecification
    {
        public FetchSpecification() : base(typeof(T)) { }
        public FetchSpecification(ObjectContext context) : this() { Context = context; }
        public FetchSpecification(ObjectContext context, Qualifier qualifier) : this(context) { Qualifier = qualifier; }

        public ObjectContext Context { get; set; }

        public IEntityObjectList<T> GetObjects() { return (IEntityObjectList<T>)Context.GetObjects(this); }
        /// <summary>This layer keeps no cache of fetch results: every fetch reads the store, whichever <paramref name="cacheEnabled"/> asks.</summary>
        public IEntityObjectList<T> GetObjects(bool cacheEnabled) { return GetObjects(); }
        /// <summary>Every fetch reads the store here, whichever <paramref name="queryDbForFirstValuesOnly"/> asks.</summary>
        public IEntityObjectList<T> GetObjects(bool queryDbForFirstValuesOnly, bool cacheEnabled = true) { return GetObjects(); }
        public T GetObject() { return GetObjects().FirstOrDefault(); }
        public IEntityObjectList<T> GetLocalObjects() { return Context.GetLocalObjects<T>(this); }
    }
}
