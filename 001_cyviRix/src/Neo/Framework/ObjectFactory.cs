/*
 * Gives one entity class a set of finders and creators that pass their requests to its
 * ObjectContext, looking up the class's entity map through ObjectContext.EntityMapFactory.
 * Qualifier formats are turned into Qualifier objects, wrapped in a FetchSpecification for the
 * map, and fetched through Context.GetObjects. OfThisEntity fills in the map when a caller built a
 * specification without one. ObjectFactoryView<T> and ObjectFactory<T> hide the untyped methods
 * with versions that cast their results to T.
 */
using System;
using System.Linq;
using Neo.Core;

namespace Neo.Framework
{
    /// <summary>Finds and creates the objects of one entity class in a context.</summary>
    public class ObjectFactory
    {
        public ObjectFactory(ObjectContext context, Type objectType)
        {
            Context = context;
            ObjectType = objectType;
        }

        /// <summary>
        /// The table name is mapped to its entity type, so both constructors end with an
        /// ObjectType.
        /// </summary>
        public ObjectFactory(ObjectContext context, string tableName) : this(context, ObjectContext.EntityMapFactory.GetMap(tableName).ObjectType) { }

        public ObjectContext Context { get; private set; }
        public Type ObjectType { get; private set; }
        /// <summary>
        /// Looked up on every read rather than stored.
        /// </summary>
        public IEntityMap EntityMap { get { return ObjectContext.EntityMapFactory.GetMap(ObjectType); } }

        public IEntityObject FindObject(object primaryKey) { return Context.GetObject(ObjectType, primaryKey); }
        public IEntityObjectList Find(IFetchSpecification fetchSpec) { return Context.GetObjects(OfThisEntity(fetchSpec)); }
        public IEntityObjectList Find(Qualifier qualifier) { return Find(new FetchSpecification(EntityMap, qualifier)); }
        public IEntityObjectList Find(string qualifierFormat, params object[] parameters) { return Find(Qualifier.Format(qualifierFormat, parameters)); }
        public IEntityObjectList FindAllObjects() { return Find(new FetchSpecification(EntityMap)); }
        public IEntityObject FindFirst(string qualifierFormat, params object[] parameters) { return FindFirst(Qualifier.Format(qualifierFormat, parameters)); }
        /// <summary>
        /// Goes through Context.GetObject, while the Qualifier overload below fetches a list with
        /// FetchLimit 1 and takes its first item, or null when nothing matched.
        /// </summary>
        public IEntityObject FindFirst(IFetchSpecification fetchSpec) { return Context.GetObject(OfThisEntity(fetchSpec)); }
        public IEntityObject FindFirst(Qualifier qualifier) { return (IEntityObject)Find(new FetchSpecification(EntityMap, qualifier) { FetchLimit = 1 }).Cast<object>().FirstOrDefault(); }

        /// <summary>The one object that matches, null when none does; more than one is an error.</summary>
        public IEntityObject FindUnique(string qualifierFormat, params object[] parameters)
        {
            // All matches are fetched before counting, so no fetch limit applies here.
            var found = Find(qualifierFormat, parameters);
            if (found.Count > 1)
                throw new NeoException("FindUnique found " + found.Count + " " + EntityMap.TableName + " objects for " + qualifierFormat);
            return (IEntityObject)found.Cast<object>().FirstOrDefault();
        }

        /// <summary>A fetch specification made without an entity (new FetchSpecification()) fetches this factory's.</summary>
        private IFetchSpecification OfThisEntity(IFetchSpecification fetchSpec)
        {
            var spec = fetchSpec as FetchSpecification;
            if (spec != null && spec.EntityMap == null)
                spec.EntityMap = EntityMap;
            return fetchSpec;
        }

        public IEntityObject CreateObject() { return Context.CreateObject(ObjectType); }
        public IEntityObject CreateObject(object primaryKey) { return Context.CreateObject(ObjectType, primaryKey); }
        /// <summary>
        /// The stored procedure's results come straight from the context; ObjectType plays no part.
        /// </summary>
        public IEntityObjectList FetchEntityList(string storedProcedure, params object[] parameters) { return Context.FetchEntityList(storedProcedure, parameters); }
        /// <summary>The objects a stored procedure returns; its parameters come as name, value pairs.</summary>
        public IEntityObjectList FindStoredProcedure(string storedProcedure, params object[] parameters) { return FetchEntityList(storedProcedure, parameters); }
    }

    /// <summary>The finders of T (the read-only part of its factory; a view's factory is used as one).</summary>
    public class ObjectFactoryView<T> : ObjectFactory where T : class, IEntityObject
    {
        public ObjectFactoryView(ObjectContext context) : base(context, typeof(T)) { }

        /// <summary>
        /// Each method is hidden with new, not overridden, so a call through an ObjectFactory
        /// reference reaches the untyped version. The direct casts throw InvalidCastException when
        /// the context returns something that isn't a T or an IEntityObjectList&lt;T&gt;.
        /// </summary>
        public new T FindObject(object primaryKey) { return (T)base.FindObject(primaryKey); }
        public new IEntityObjectList<T> Find(IFetchSpecification fetchSpec) { return (IEntityObjectList<T>)base.Find(fetchSpec); }
        public new IEntityObjectList<T> Find(Qualifier qualifier) { return (IEntityObjectList<T>)base.Find(qualifier); }
        public new IEntityObjectList<T> Find(string qualifierFormat, params object[] parameters) { return (IEntityObjectList<T>)base.Find(qualifierFormat, parameters); }
        public new IEntityObjectList<T> FindAllObjects() { return (IEntityObjectList<T>)base.FindAllObjects(); }
        public new T FindFirst(string qualifierFormat, params object[] parameters) { return (T)base.FindFirst(qualifierFormat, parameters); }
        public new T FindFirst(IFetchSpecification fetchSpec) { return (T)base.FindFirst(fetchSpec); }
        public new T FindFirst(Qualifier qualifier) { return (T)base.FindFirst(qualifier); }
        public new T FindUnique(string qualifierFormat, params object[] parameters) { return (T)base.FindUnique(qualifierFormat, parameters); }
        public new IEntityObjectList<T> FetchEntityList(string storedProcedure, params object[] parameters) { return (IEntityObjectList<T>)base.FetchEntityList(storedProcedure, parameters); }
        public new IEntityObjectList<T> FindStoredProcedure(string storedProcedure, params object[] parameters) { return (IEntityObjectList<T>)base.FindStoredProcedure(storedProcedure, parameters); }
    }

    /// <summary>The factory of T; every XFactory derives from it with only the constructor.</summary>
    public class ObjectFactory<T> : ObjectFactoryView<T> where T : class, IEntityObject
    {
        public ObjectFactory(ObjectContext context) : base(context) { }

        /// <summary>
        /// Typed creation exists only in this class; ObjectFactoryView&lt;T&gt; still inherits the
        /// untyped CreateObject from ObjectFactory.
        /// </summary>
        public new T CreateObject() { return (T)base.CreateObject(); }
        public new T CreateObject(object primaryKey) { return (T)base.CreateObject(primaryKey); }
    }
}
