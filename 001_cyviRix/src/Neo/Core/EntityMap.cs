using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Neo.Core
{
    /// <summary>
    /// The map of one entity class, built once from the class itself: table = class name, primary key =
    /// &lt;ClassName&gt;Uid, columns = the properties whose getter reads GetValue, relations = those whose getter reads
    /// GetRelatedObject / GetInverseObject / GetRelatedObjects (found by calling each getter once in probe mode).
    /// </summary>
    public class EntityMap : IEntityMap
    {
        /// <summary>Whether a map's objects are kept in a client cache (not done here).</summary>
        public enum CacheType
        {
            None,
            Cached
        }

        internal class Probe
        {
            public string Column;
            public Type Type;
            public RelationKind Kind;
        }

        readonly Dictionary<string, Type> columnTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        readonly List<RelationInfo> relations = new List<RelationInfo>();
        readonly System.Collections.Concurrent.ConcurrentDictionary<object, bool> cachedKeys = new System.Collections.Concurrent.ConcurrentDictionary<object, bool>();

        public EntityMap(Type type)
        {
            ObjectType = type;
            TableName = type.Name;
            PrimaryKeyColumn = ((PrimaryKeyAttribute)Attribute.GetCustomAttribute(type, typeof(PrimaryKeyAttribute)))?.Column ?? type.Name + "Uid";
            var instance = Activator.CreateInstance(type);
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.GetIndexParameters().Length > 0 || prop.GetGetMethod() == null || prop.DeclaringType.IsAssignableFrom(typeof(EntityObject)))
                    continue;
                var probes = new List<Probe>();
                EntityObject.Probing = probes;
                try
                {
                    prop.GetValue(instance, null);
                }
                catch (TargetInvocationException)
                {
                }
                finally
                {
                    EntityObject.Probing = null;
                }
                if (probes.Count != 1)
                    continue;
                var probe = probes[0];
                if (probe.Kind == RelationKind.Column && probe.Column == prop.Name)
                    columnTypes[prop.Name] = probe.Type;
                else if (probe.Kind == RelationKind.Column && prop.Name == probe.Column + "Null")
                {
                    // <Column>Null reads the column as a nullable; the plain property, where there is one, gives its type.
                    if (!columnTypes.ContainsKey(probe.Column))
                        columnTypes[probe.Column] = probe.Type;
                }
                else if (probe.Kind != RelationKind.Column)
                    relations.Add(new RelationInfo { OwnerMap = this, Name = prop.Name, Kind = probe.Kind, ForeignKeyColumn = probe.Column, RelatedType = probe.Type });
            }
            if (!columnTypes.ContainsKey(PrimaryKeyColumn))
                PrimaryKeyColumn = KeyOtherwiseNamed(type.Name) ?? PrimaryKeyColumn;
            if (!columnTypes.ContainsKey(PrimaryKeyColumn))
                columnTypes[PrimaryKeyColumn] = typeof(Guid);
        }

        /// <summary>
        /// The key of a class without a &lt;ClassName&gt;Uid column: the longest Guid column &lt;X&gt;Uid whose X ends the
        /// class name or, plural, is it without its s, and (unless the class is ListX) names no other entity (X or ListX:
        /// then it is a foreign key) (ListAppointmentType: AppointmentTypeUid; CreditCardErrorLog: ErrorLogUid;
        /// downloadedFiles: downloadedFileUid).
        /// A link table Rel&lt;A&gt;&lt;B&gt; has no such key.
        /// </summary>
        string KeyOtherwiseNamed(string className)
        {
            if (className.StartsWith("Rel", StringComparison.Ordinal))
                return null;
            return columnTypes.Where(c => c.Value == typeof(Guid) && c.Key.Length > 3 && c.Key.EndsWith("Uid", StringComparison.Ordinal))
                .Select(c => c.Key.Substring(0, c.Key.Length - 3))
                .Where(x => className.EndsWith(x, StringComparison.Ordinal) || className == x + "s")
                .Where(x => className == "List" + x || !new[] { x, "List" + x }.Any(name => name != className && Util.DefaultEntityMapFactory.IsEntityName(name)))
                .OrderByDescending(x => x.Length).Select(x => x + "Uid").FirstOrDefault();
        }

        public Type ObjectType { get; private set; }
        public Type ConcreteObjectType { get { return ObjectType; } }
        public string TableName { get; private set; }
        public string PrimaryKeyColumn { get; private set; }
        public string[] PrimaryKeyColumns { get { return new[] { PrimaryKeyColumn }; } }
        public string[] Columns { get { return columnTypes.Keys.ToArray(); } }
        public string[] Attributes { get { return Columns; } }
        public string[] Relations { get { return relations.Select(r => r.Name).ToArray(); } }
        public CacheType IsCached { get; set; }
        public bool HasCachedObjects { get { return !cachedKeys.IsEmpty; } }
        public string CachedViewQuery { get; set; }
        public void SetCachedObjects(params ObjectId[] objectIds) { foreach (var id in objectIds) cachedKeys[id.PrimaryKey] = true; }
        public void RemoveCachedObjects(ObjectId objectId) { bool removed; cachedKeys.TryRemove(objectId.PrimaryKey, out removed); }
        public bool IsObjectCached(ObjectId objectId) { return cachedKeys.ContainsKey(objectId.PrimaryKey); }

        public void UpdateSchemaInDataSet(DataSet dataSet, SchemaUpdate update)
        {
            if (dataSet.Tables.Contains(TableName))
                return;
            var table = CreateTable();
            if ((update & SchemaUpdate.PrimaryKey) == 0)
                table.PrimaryKey = new DataColumn[0];
            dataSet.Tables.Add(table);
        }
        public bool IsView { get { return TableName.StartsWith("View", StringComparison.Ordinal) || IsUDFView; } }
        public bool IsUDFView { get { return TableName.StartsWith("UDFView", StringComparison.Ordinal); } }
        public IEnumerable<string> UniqueIndexes { get { return new string[0]; } }

        public bool HasColumn(string column) { return columnTypes.ContainsKey(column); }
        public bool Contains(string column) { return HasColumn(column); }
        public int GetPropertyOrdinal(string column) { return Array.FindIndex(Columns, c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase)); }
        public bool PropertyInPrimaryKey(string column) { return string.Equals(column, PrimaryKeyColumn, StringComparison.OrdinalIgnoreCase); }
        public bool IsHidden(string column) { return false; }
        public string[] GetUniqueIndexColumns(string indexName) { return new string[0]; }
        public RelationInfo GetPropertyRelationInfo(string column) { return relations.FirstOrDefault(r => r.Kind == RelationKind.ToOne && r.ForeignKeyColumn == column); }

        /// <summary>The other side of a relation: the parent's key for a foreign key of this map, else the child's foreign key.</summary>
        public void GetForeignRelationInfo(RelationInfo relation, out IEntityMap foreignMap, out string foreignProperty)
        {
            bool thisIsChild = relation.ChildEntity == this;
            foreignMap = thisIsChild ? relation.ParentEntity : relation.ChildEntity;
            foreignProperty = thisIsChild ? relation.ParentKey : relation.ChildKey;
        }

        /// <summary>The SQL Server type of a column.</summary>
        public SqlDbType GetPropertySqlType(string column)
        {
            var type = StorageType(GetPropertyType(column));
            if (type == typeof(Guid)) return SqlDbType.UniqueIdentifier;
            if (type == typeof(byte)) return SqlDbType.TinyInt;
            if (type == typeof(short)) return SqlDbType.SmallInt;
            if (type == typeof(int)) return SqlDbType.Int;
            if (type == typeof(long)) return SqlDbType.BigInt;
            if (type == typeof(decimal)) return SqlDbType.Decimal;
            if (type == typeof(double)) return SqlDbType.Float;
            if (type == typeof(float)) return SqlDbType.Real;
            if (type == typeof(bool)) return SqlDbType.Bit;
            if (type == typeof(DateTime)) return SqlDbType.DateTime;
            if (type == typeof(byte[])) return SqlDbType.VarBinary;
            return SqlDbType.NVarChar;
        }

        /// <summary>The SQL type name of a column as the import code switches on it (UNIQUEIDENTIFIER, INTEGER, BIT, ...).</summary>
        public string GetPropertyTypeName(string column)
        {
            switch (GetPropertySqlType(column))
            {
                case SqlDbType.Int: return "INTEGER";
                case SqlDbType.DateTime: return "DATETIME";
                default: return GetPropertySqlType(column).ToString().ToUpperInvariant();
            }
        }

        /// <summary>A column whose type holds no null (Guid, int, bool, DateTime, ... rather than their nullables).</summary>
        public bool IsRequired(string column)
        {
            var type = GetPropertyType(column);
            return type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null && type != typeof(NeoDate);
        }
        public bool HasRelation(string name) { return GetRelationInfo(name) != null; }
        public RelationInfo GetRelationInfo(string name) { return relations.FirstOrDefault(r => r.Name == name); }

        public Type GetPropertyType(string column)
        {
            Type type;
            return columnTypes.TryGetValue(column, out type) ? type : null;
        }

        /// <summary>The DataTable of this map: one column per column property, stored as its plain type.</summary>
        public DataTable CreateTable()
        {
            var table = new DataTable(TableName);
            foreach (var column in columnTypes)
            {
                // A non-nullable flag or number starts at zero, as its column default does in the database.
                var storage = StorageType(column.Value);
                var dataColumn = table.Columns.Add(column.Key, storage);
                if (column.Value.IsValueType && Nullable.GetUnderlyingType(column.Value) == null && storage.IsPrimitive)
                    dataColumn.DefaultValue = Activator.CreateInstance(storage);
            }
            table.PrimaryKey = new[] { table.Columns[PrimaryKeyColumn] };
            return table;
        }

        public IEntityObjectList CreateEntityList()
        {
            return (IEntityObjectList)Activator.CreateInstance(typeof(EntityObjectList<>).MakeGenericType(ObjectType));
        }

        public IEntityObjectList CreateEntityList(IEnumerable<IEntityObject> items)
        {
            var list = CreateEntityList();
            foreach (var item in items ?? Enumerable.Empty<IEntityObject>())
                list.Add(item);
            return list;
        }

        internal static Type StorageType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.GetUnderlyingType(type);
            return type == typeof(NeoDate) ? typeof(DateTime) : type;
        }

        public override string ToString()
        {
            return TableName;
        }
    }
}
