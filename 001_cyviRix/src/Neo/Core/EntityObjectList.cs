/*
 * Holds lists of entity objects in two forms: a plain list that keeps its own items, and a to-many
 * relation list that rebuilds its items from the owner's context on every read. Every read goes
 * through the virtual Items property, and every write goes through the virtual Add, Remove, Clear
 * and Sort. The relation subclass overrides just those members, turning writes into foreign key
 * changes and a stored sort order. Helpers such as RemoveAt, AddRange, Clear(bool) and the sort
 * overloads route to those members, so they work on both forms. Enumeration and sorted copies work
 * on snapshots and leave the source as it was.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Neo.Core
{
    /// <summary>A plain list of entity objects (results of fetches and local searches).</summary>
    public class EntityObjectList<T> : IEntityObjectList<T>
    {
        /// <summary>
        /// The plain list's storage. A relation list leaves it empty and answers reads from Items
        /// instead.
        /// </summary>
        readonly List<T> items;

        public EntityObjectList()
        {
            items = new List<T>();
        }

        /// <summary>
        /// Copies the sequence, so later changes to the source do not reach this list.
        /// </summary>
        public EntityObjectList(IEnumerable<T> items)
        {
            this.items = new List<T>(items);
        }

        /// <summary>The current items; a relation's list recomputes them from its context.</summary>
        protected virtual List<T> Items { get { return items; } }

        public Type ObjectType { get { return typeof(T); } }
        public int Count { get { return Items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public T this[int index] { get { return Items[index]; } set { items[index] = value; } }

        public virtual void Add(T item) { items.Add(item); }
        /// <summary>Adds an object found through an untyped list.</summary>
        public void Add(IEntityObject item) { Add((T)item); }
        public virtual bool Remove(T item) { return items.Remove(item); }
        public virtual void Clear() { items.Clear(); }
        public void Clear(bool deleteObjects)
        {
            // Takes a snapshot first, because Clear empties the list (or, in a relation, detaches
            // its items). The objects are deleted only after all of them have been removed.
            var removed = Items.ToList();
            Clear();
            if (deleteObjects)
                foreach (var item in removed)
                    ((IEntityObject)item).Delete();
        }
        /// <summary>
        /// ToList takes a snapshot, so a list can add a sequence drawn from itself without changing
        /// the collection while enumerating it.
        /// </summary>
        public void AddRange(IEnumerable<T> newItems) { foreach (var item in newItems.ToList()) Add(item); }
        public void Insert(int index, T item) { items.Insert(index, item); }
        /// <summary>
        /// Routes through Remove rather than removing by index, so a relation list clears the
        /// foreign key.
        /// </summary>
        public void RemoveAt(int index) { Remove(Items[index]); }
        public int IndexOf(T item) { return Items.IndexOf(item); }
        public bool Contains(T item) { return Items.Contains(item); }
        public void CopyTo(T[] array, int arrayIndex) { Items.CopyTo(array, arrayIndex); }
        public T[] ToArray() { return Items.ToArray(); }
        IEntityObject[] IEntityObjectList.ToArray() { return Items.Cast<IEntityObject>().ToArray(); }
        /// <summary>
        /// The key is converted to a Guid with ObjectContext.ConvertTo and compared with Equals
        /// against each item's primary key value. The first match is returned, or default(T) when
        /// nothing matches.
        /// </summary>
        public T FindObject(object primaryKey) { return Items.FirstOrDefault(i => Equals(((IEntityObject)i).GetPrimaryKeyValue(), ObjectContext.ConvertTo(primaryKey, typeof(Guid)))); }
        IEntityObject IEntityObjectList.FindObject(object primaryKey) { return (IEntityObject)FindObject(primaryKey); }
        /// <summary>
        /// Returns a snapshot copy of the current items as a new plain list.
        /// </summary>
        public IEntityObjectList<T> GetReadOnlyList() { return new EntityObjectList<T>(Items); }
        public IEntityObjectList<T> RelatedEntityObjects { get { return new EntityObjectList<T>(Items); } }
        IEntityObjectList IEntityObjectList.RelatedEntityObjects { get { return RelatedEntityObjects; } }
        public T First() { return Items.First(); }
        public static EntityObjectList<T> CreateEmptyList() { return new EntityObjectList<T>(); }

        public IEntityObjectList<T> Find(string qualifierFormat, params object[] parameters)
        {
            // Builds the qualifier once and evaluates it in memory against each current item. No
            // fetch runs, and the result is a new plain list.
            var qualifier = Qualifier.Format(qualifierFormat, parameters);
            return new EntityObjectList<T>(Items.Where(i => qualifier.EvaluateWithObject((IEntityObject)i)));
        }

        public void Find(IEntityObjectList results, string qualifierFormat, params object[] parameters) { foreach (var item in Find(qualifierFormat, parameters)) results.Add(item); }
        public T FindFirst(string qualifierFormat, params object[] parameters) { return Find(qualifierFormat, parameters).FirstOrDefault(); }
        /// <summary>
        /// Enumerates a copy, so items may be added or removed inside a foreach. A relation list
        /// reads its context again on each enumeration.
        /// </summary>
        public IEnumerator<T> GetEnumerator() { return Items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Sort(string propertyName, SortDirection direction = SortDirection.Ascending) { Sort(new PropertyComparer(propertyName, direction)); }
        public void Sort(string[] propertyNames, SortDirection direction = SortDirection.Ascending) { Sort(propertyNames.Select(p => new PropertyComparer(p, direction)).ToArray()); }
        /// <summary>
        /// Uses the enum value's name as the property name to sort by.
        /// </summary>
        public void Sort(Enum field, SortDirection direction = SortDirection.Ascending) { Sort(field.ToString(), direction); }
        /// <summary>
        /// Wraps the IComparer as a Comparison so that the call reaches the virtual
        /// Sort(Comparison&lt;T&gt;), which a relation list overrides.
        /// </summary>
        public void Sort(IComparer comparer) { Sort((x, y) => comparer.Compare(x, y)); }
        public virtual void Sort(params PropertyComparer[] comparers) { items.Sort(PropertyComparer.Combine<T>(comparers)); }
        public virtual void Sort(Comparison<T> comparison) { items.Sort(comparison); }

        public IEntityObjectList<T> GetSortedList(string propertyName, SortDirection direction = SortDirection.Ascending)
        {
            return GetSortedList(new PropertyComparer(propertyName, direction));
        }

        public IEntityObjectList<T> GetSortedList(IComparer comparer)
        {
            // Sorts a copy, so the source's order (or a relation's stored order) stays unchanged.
            var sorted = new EntityObjectList<T>(Items);
            sorted.Sort(comparer);
            return sorted;
        }

        public IEntityObjectList<T> GetSortedList(params PropertyComparer[] comparers)
        {
            var sorted = new EntityObjectList<T>(Items);
            sorted.Sort(comparers);
            return sorted;
        }

        bool IList.IsFixedSize { get { return false; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }
        object IList.this[int index] { get { return this[index]; } set { this[index] = (T)value; } }
        IEntityObject IEntityObjectList.this[int index] { get { return (IEntityObject)this[index]; } set { this[index] = (T)value; } }
        int IList.Add(object value) { Add((T)value); return Count - 1; }
        /// <summary>
        /// A value that is not a T, including null, gives false instead of throwing.
        /// </summary>
        bool IList.Contains(object value) { return value is T && Contains((T)value); }
        /// <summary>
        /// A value that is not a T gives -1.
        /// </summary>
        int IList.IndexOf(object value) { return value is T ? IndexOf((T)value) : -1; }
        void IList.Insert(int index, object value) { Insert(index, (T)value); }
        /// <summary>
        /// Unlike Contains, this cast throws InvalidCastException for a value that is not a T.
        /// </summary>
        void IList.Remove(object value) { Remove((T)value); }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)Items).CopyTo(array, index); }
    }

    /// <summary>Gives a to-many relation's list as a typed relation class over the same owner and key.</summary>
    internal interface IRelatedObjectList
    {
        object As(Type relationType);
    }

    /// <summary>
    /// A to-many relation: the objects of the context whose foreign key column equals the owner's key, read anew
    /// on every use; adding sets the foreign key, removing clears it. A typed relation class the code names derives
    /// from it with nothing else (<c>public class RelPersonRaceRelation : RelatedObjectList&lt;RelPersonRace&gt; { }</c>)
    /// and is read with <c>GetProperty&lt;RelPersonRaceRelation&gt;("RelPersonRacePerson")</c>.
    /// </summary>
    public class RelatedObjectList<T> : EntityObjectCollection<T>, IRelatedObjectList where T : class, IEntityObject
    {
        /// <summary>
        /// The object whose PrimaryKey the foreign key must equal. It is null in an instance made
        /// by the public constructor until As fills it in.
        /// </summary>
        EntityObject owner;
        /// <summary>
        /// The column on T's table that holds the owner's key.
        /// </summary>
        string fkColumn;
        /// <summary>
        /// Applied after every read; when null, the context's order is kept.
        /// </summary>
        Comparison<T> order;

        /// <summary>
        /// Activator.CreateInstance in As needs this constructor. Items dereferences owner, so an
        /// instance made this way must receive an owner and a column before use.
        /// </summary>
        public RelatedObjectList() { }

        internal RelatedObjectList(EntityObject owner, string fkColumn)
        {
            this.owner = owner;
            this.fkColumn = fkColumn;
        }

        object IRelatedObjectList.As(Type relationType)
        {
            // relationType must derive from RelatedObjectList<T> and have a parameterless
            // constructor, or this line throws. The new instance gets its own copy of the order
            // field, so a later Sort on one list does not affect the other.
            var relation = (RelatedObjectList<T>)Activator.CreateInstance(relationType);
            relation.owner = owner;
            relation.fkColumn = fkColumn;
            relation.order = order;
            return relation;
        }

        protected override List<T> Items
        {
            get
            {
                // Every read calls GetRelated. The first call for this type, column and key
                // queries the store; later calls search only the context. So Count followed by the
                // indexer reads the context twice.
                var list = owner.Context.GetRelated(typeof(T), fkColumn, owner.PrimaryKey).Cast<T>().ToList();
                if (order != null)
                    list.Sort(order);
                return list;
            }
        }

        /// <summary>
        /// Only the foreign key is written. The item shows up on the next read because Items finds
        /// it by that value. The item must be an EntityObject, or the cast throws.
        /// </summary>
        public override void Add(T item) { ((EntityObject)(object)item).WriteRaw(fkColumn, owner.PrimaryKey); }
        public override bool Remove(T item)
        {
            // An item that is not currently related is left untouched, and the method returns
            // false.
            var found = Contains(item);
            if (found)
                ((EntityObject)(object)item).WriteRaw(fkColumn, null);
            return found;
        }
        /// <summary>
        /// Items returns a fresh list, so clearing foreign keys inside the loop does not change the
        /// sequence being enumerated.
        /// </summary>
        public override void Clear() { foreach (var item in Items) Remove(item); }
        /// <summary>
        /// Stores the comparison instead of sorting, because the list is rebuilt on every read; the
        /// order applies to all later reads.
        /// </summary>
        public override void Sort(params PropertyComparer[] comparers) { order = PropertyComparer.Combine<T>(comparers).Compare; }
        public override void Sort(Comparison<T> comparison) { order = comparison; }
    }
}
