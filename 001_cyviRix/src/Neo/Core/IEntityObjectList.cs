using System;
using System.Collections;
using System.Collections.Generic;

namespace Neo.Core
{
    /// <summary>A list of entity objects.</summary>
    public interface IEntityObjectList : IList
    {
        Type ObjectType { get; }
        /// <summary>The entity object at the index.</summary>
        new IEntityObject this[int index] { get; set; }
        void Sort(string propertyName, SortDirection direction = SortDirection.Ascending);
        void Sort(string[] propertyNames, SortDirection direction = SortDirection.Ascending);
        void Sort(Enum field, SortDirection direction = SortDirection.Ascending);
        void Sort(IComparer comparer);
        void Sort(params PropertyComparer[] comparers);
        IEntityObject FindObject(object primaryKey);
        IEntityObject[] ToArray();
        /// <summary>Adds the items matching the qualifier format to <paramref name="results"/>.</summary>
        void Find(IEntityObjectList results, string qualifierFormat, params object[] parameters);
        /// <summary>A list of the objects the list holds now.</summary>
        IEntityObjectList RelatedEntityObjects { get; }
    }

    /// <summary>A typed list of entity objects; a relation's list is live (it reads its context on every use).</summary>
    public interface IEntityObjectList<T> : IList<T>, IEntityObjectList
    {
        new int Count { get; }
        new T this[int index] { get; set; }
        new void Clear();
        /// <summary>Empties the list; with deleteObjects the objects are deleted from their context too.</summary>
        void Clear(bool deleteObjects);
        new void RemoveAt(int index);
        void AddRange(IEnumerable<T> items);
        IEntityObjectList<T> GetSortedList(string propertyName, SortDirection direction = SortDirection.Ascending);
        IEntityObjectList<T> GetSortedList(params PropertyComparer[] comparers);
        IEntityObjectList<T> GetSortedList(IComparer comparer);
        IEntityObjectList<T> GetReadOnlyList();
        new void Sort(params PropertyComparer[] comparers);
        void Sort(Comparison<T> comparison);
        new T[] ToArray();
        T First();
        new T FindObject(object primaryKey);
        /// <summary>The items matching the qualifier format, evaluated on the items themselves.</summary>
        IEntityObjectList<T> Find(string qualifierFormat, params object[] parameters);
        T FindFirst(string qualifierFormat, params object[] parameters);
        new IEntityObjectList<T> RelatedEntityObjects { get; }
    }
}
