using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Neo.Core
{
    /// <summary>Compares entity objects by one property (a dotted path follows to-one relations).</summary>
    public class PropertyComparer : IComparer
    {
        public PropertyComparer(string property) : this(property, SortDirection.Ascending) { }

        public PropertyComparer(string property, SortDirection direction)
        {
            Property = property;
            SortDirection = direction;
        }

        public string Property { get; set; }
        public SortDirection SortDirection { get; set; }

        public int Compare(object x, object y)
        {
            var a = ValueOf(x);
            var b = ValueOf(y);
            bool ignoreCase = SortDirection == SortDirection.AscendingCaseInsensitive || SortDirection == SortDirection.DescendingCaseInsensitive;
            int result = CompareValues(a, b, ignoreCase);
            return SortDirection == SortDirection.Descending || SortDirection == SortDirection.DescendingCaseInsensitive ? -result : result;
        }

        /// <summary>Orders nulls first; values of different types are compared after converting the second to the first's type.</summary>
        public static int CompareValues(object a, object b, bool ignoreCase = false)
        {
            if (a == null || a == DBNull.Value)
                return b == null || b == DBNull.Value ? 0 : -1;
            if (b == null || b == DBNull.Value)
                return 1;
            if (a is string && b is string)
                return string.Compare((string)a, (string)b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            if (a.GetType() != b.GetType())
                b = ObjectContext.ConvertTo(b, a.GetType());
            return ((IComparable)a).CompareTo(b);
        }

        protected virtual object ValueOf(object obj)
        {
            return PathValue(obj, Property);
        }

        internal static object PathValue(object obj, string path)
        {
            // "BusinessObject.Column" names the object's own column, as in a qualifier (FetchSpecification.Matches).
            var own = obj as IEntityObject;
            if (own != null)
                path = FetchSpecification.WithoutAlias(own.EntityMap, path);
            foreach (var part in path.Split('.'))
            {
                if (obj == null)
                    return null;
                var entity = obj as IEntityObject;
                obj = entity != null ? entity.GetProperty(part) : obj.GetType().GetProperty(part).GetValue(obj, null);
            }
            return obj;
        }

        internal static Comparer<T> Combine<T>(PropertyComparer[] comparers)
        {
            return Comparer<T>.Create((x, y) => comparers.Select(c => c.Compare(x, y)).FirstOrDefault(r => r != 0));
        }
    }

    /// <summary>
    /// Sorts by a column of a table joined in the fetch (FetchSpecificationJoin): the object's own column when the
    /// table is its own, else the column of its to-one relation named like the table; objects without such a
    /// relation keep their order (the joined rows stay in the data store).
    /// </summary>
    public class JoinPropertyComparer : PropertyComparer
    {
        public JoinPropertyComparer(string tableName, string property, SortDirection direction) : base(property, direction)
        {
            TableName = tableName;
        }

        public string TableName { get; private set; }

        protected override object ValueOf(object obj)
        {
            var entity = (IEntityObject)obj;
            if (entity.EntityMap.TableName == TableName)
                return entity.GetProperty(Property);
            return entity.EntityMap.HasRelation(TableName) ? PathValue(obj, TableName + "." + Property) : null;
        }
    }
}
