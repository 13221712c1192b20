using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;

namespace Neo.Core
{
    /// <summary>
    /// Base class of every entity. An entity wraps one DataRow of its context's DataSet; the table is named after the
    /// class, its primary key is the Guid column <c>&lt;ClassName&gt;Uid</c>. Entities are written in one form
    /// (namespace cyviRix.Prm.BusinessObject, one file per entity):
    /// <code>
    /// public class Visit : EntityObject
    /// {
    ///     // column: one line over the row, the column name is the property name
    ///     public Guid VisitUid { get { return GetValue&lt;Guid&gt;(); } set { SetValue(value); } }
    ///     public Guid PatientUid { get { return GetValue&lt;Guid&gt;(); } set { SetValue(value); } }
    ///     public DateTime? CheckOutDate { get { return GetValue&lt;DateTime?&gt;(); } set { SetValue(value); } }
    ///     // to-one: the Patient whose key is this row's PatientUid
    ///     public Patient Patient { get { return GetRelatedObject&lt;Patient&gt;("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
    ///     // to-many (named &lt;Entity&gt;&lt;RoleName&gt;): live list of the VisitProcedures whose VisitUid is this key
    ///     public IEntityObjectList&lt;VisitProcedure&gt; VisitProcedureVisit { get { return GetRelatedObjects&lt;VisitProcedure&gt;("VisitUid"); } }
    /// }
    /// // inverse to-one, read-only (in Person): the Patient whose PersonUid is this person's key
    /// public Patient PatientPerson { get { return GetInverseObject&lt;Patient&gt;("PersonUid"); } }
    ///
    /// public class VisitFactory : ObjectFactory&lt;Visit&gt;
    /// {
    ///     public VisitFactory(ObjectContext context) : base(context) { }
    /// }
    /// </code>
    /// Nullable columns use nullable types (Guid?, DateTime?, int?, bool?, decimal?); string and byte[] are nullable
    /// anyway. Where the code names <c>XBase</c> (e.g. <c>BatchProcessBase.Statuss.Completed</c>):
    /// <c>public class X : XBase { }</c> in X.cs and <c>public abstract class XBase : EntityObject</c> with the columns,
    /// relations and nested enums in XBase.cs. Example: <c>new VisitFactory(context).FindFirst("PatientUid = {0}", uid).Patient</c>.
    /// </summary>
    public abstract class EntityObject : GeneralObject, IEntityObject
    {
        /// <summary>Set while the entity map probes a getter: the helpers record what they read and touch no row.</summary>
        [ThreadStatic] internal static List<EntityMap.Probe> Probing;

        public void Delete()
        {
            Context.DeleteObject(this);
        }

        /// <summary>The value at a dotted path through to-one relations; null when a relation on the way is empty.</summary>
        public object GetPropertyPath(string path, bool throwIfMissing = true)
        {
            var value = ObjectContext.PathValue(this, path);
            return value == DBNull.Value ? null : value;
        }

        public bool SetPropertyPathIfDifferent(string path, object value)
        {
            int dot = path.LastIndexOf('.');
            var owner = dot < 0 ? this : GetPropertyPath(path.Substring(0, dot)) as IEntityObject;
            return owner != null && owner.SetPropertyIfDifferent(path.Substring(dot + 1), value);
        }

        /// <summary>The value of the column named like the calling property.</summary>
        protected T GetValue<T>([CallerMemberName] string column = null)
        {
            if (Probing != null)
            {
                Probing.Add(new EntityMap.Probe { Column = column, Type = typeof(T) });
                return default(T);
            }
            return (T)ObjectContext.ConvertTo(ReadRaw(column), typeof(T));
        }

        /// <summary>Sets the column named like the calling property; an equal value leaves the row unchanged.</summary>
        protected void SetValue(object value, [CallerMemberName] string column = null)
        {
            WriteRaw(column, value);
        }

        /// <summary>To-one: the T whose primary key equals this row's column <paramref name="fkColumn"/>.</summary>
        protected T GetRelatedObject<T>(string fkColumn) where T : class, IEntityObject
        {
            if (Probing != null)
            {
                Probing.Add(new EntityMap.Probe { Column = fkColumn, Type = typeof(T), Kind = RelationKind.ToOne });
                return null;
            }
            var key = ReadRaw(fkColumn);
            return key == DBNull.Value || Guid.Empty.Equals(key) ? null : Context.GetObject<T>(key);
        }

        protected void SetRelatedObject(string fkColumn, IEntityObject value)
        {
            WriteRaw(fkColumn, value == null ? null : value.Row[value.EntityMap.PrimaryKeyColumn]);
        }

        /// <summary>Inverse to-one: the T whose column <paramref name="fkColumnOfT"/> equals this key.</summary>
        protected T GetInverseObject<T>(string fkColumnOfT) where T : class, IEntityObject
        {
            if (Probing != null)
            {
                Probing.Add(new EntityMap.Probe { Column = fkColumnOfT, Type = typeof(T), Kind = RelationKind.InverseToOne });
                return null;
            }
            foreach (T item in Context.GetRelated(typeof(T), fkColumnOfT, PrimaryKey))
                return item;
            return null;
        }

        /// <summary>To-many: live list of the T whose column <paramref name="fkColumnOfT"/> equals this key.</summary>
        protected IEntityObjectList<T> GetRelatedObjects<T>(string fkColumnOfT) where T : class, IEntityObject
        {
            if (Probing != null)
            {
                Probing.Add(new EntityMap.Probe { Column = fkColumnOfT, Type = typeof(T), Kind = RelationKind.ToMany });
                return null;
            }
            return new RelatedObjectList<T>(this, fkColumnOfT);
        }

        /// <summary>To-many read as the typed relation class the code names (PersonEmployerRelation).</summary>
        protected TRelation GetRelatedObjects<T, TRelation>(string fkColumnOfT) where T : class, IEntityObject where TRelation : RelatedObjectList<T>, new()
        {
            var list = GetRelatedObjects<T>(fkColumnOfT);
            return list == null ? null : (TRelation)((IRelatedObjectList)list).As(typeof(TRelation));
        }
    }

    public enum RelationKind
    {
        Column,
        ToOne,
        InverseToOne,
        ToMany
    }
}
