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
            return Matches(fetchSpec, valueOfPath, null);
        }

        /// <summary>
        /// As above; a join whose qualifier names the fetched table ("Provider.PersonUid = UserPRM.PersonUid") keeps the row
        /// when one of the join table's rows (<paramref name="joinRows"/>, each a reader of its paths) satisfies it:
        /// "&lt;fetched table&gt;.column" reads the fetched row, any other path the join table's row.
        /// </summary>
        public static bool Matches(IFetchSpecification fetchSpec, Func<string, object> valueOfPath, Func<string, IEnumerable<Func<string, object>>> joinRows)
        {
            var map = fetchSpec.EntityMap;
            if (map != null)
            {
                var read = valueOfPath;
                valueOfPath = path => read(WithoutAlias(map, path));
            }
            if (fetchSpec.Qualifier != null && !fetchSpec.Qualifier.Evaluate(valueOfPath))
                return false;
            var spec = fetchSpec as FetchSpecification;
            if (spec == null || spec.Joins == null)
                return true;
            foreach (var join in spec.Joins.Where(j => !j.OuterJoin && j.Qualifier != null))
            {
                var fetched = spec.EntityMap.TableName + ".";
                var joined = join.TableName + ".";
                if (join.Qualifier.Paths.Any(p => p.StartsWith(fetched, StringComparison.OrdinalIgnoreCase)))
                {
                    if (joinRows == null)
                        throw new NeoException("The join to " + join.TableName + " needs that table's rows.");
                    if (!joinRows(join.TableName).Any(joinRow => join.Qualifier.Evaluate(path => path.StartsWith(fetched, StringComparison.OrdinalIgnoreCase)
                        ? valueOfPath(path.Substring(fetched.Length))
                        : joinRow(path.StartsWith(joined, StringComparison.OrdinalIgnoreCase) ? path.Substring(joined.Length) : path))))
                        return false;
                    continue;
                }
                var relation = spec.EntityMap.Relations.Select(spec.EntityMap.GetRelationInfo)
                    .FirstOrDefault(r => r.Kind == RelationKind.ToOne && (r.Name == join.TableName || r.RelatedType.Name == join.TableName));
                var prefix = (relation == null ? join.TableName : relation.Name) + ".";
                if (!join.Qualifier.Evaluate(path => valueOfPath(prefix + path)))
                    return false;
            }
            return true;
        }

        const string Alias = "BusinessObject";

        /// <summary>
        /// "BusinessObject.Column" names the row's own column (the fetched table's alias), unless the row has a column or
        /// relation of that name: the path without the alias.
        /// </summary>
        internal static string WithoutAlias(IEntityMap map, string path)
        {
            return path.StartsWith(Alias + ".", StringComparison.OrdinalIgnoreCase) && !map.HasColumn(Alias) && map.GetRelationInfo(Alias) == null
                ? path.Substring(Alias.Length + 1) : path;
        }

        /// <summary>A join's rows for one fetch: <paramref name="rowsOf"/> (a table's row readers) is asked once per table.</summary>
        public static Func<string, IEnumerable<Func<string, object>>> JoinRowsOnce(Func<string, IEnumerable<Func<string, object>>> rowsOf)
        {
            var rows = new Dictionary<string, List<Func<string, object>>>();
            return table =>
            {
                List<Func<string, object>> found;
                if (!rows.TryGetValue(table, out found))
                    rows[table] = found = rowsOf(table).ToList();
                return found;
            };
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
