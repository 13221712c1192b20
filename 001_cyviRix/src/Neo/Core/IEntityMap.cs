using System;
using System.Collections.Generic;
using System.Data;

namespace Neo.Core
{
    /// <summary>How one entity class maps to its table: columns, primary key and relations.</summary>
    public interface IEntityMap
    {
        Type ObjectType { get; }
        Type ConcreteObjectType { get; }
        string TableName { get; }
        string PrimaryKeyColumn { get; }
        string[] PrimaryKeyColumns { get; }
        string[] Columns { get; }
        /// <summary>The column names (as Columns).</summary>
        string[] Attributes { get; }
        /// <summary>The names of the relation properties.</summary>
        string[] Relations { get; }
        EntityMap.CacheType IsCached { get; set; }
        bool HasCachedObjects { get; }
        /// <summary>The SQL of a view as kept in the client cache.</summary>
        string CachedViewQuery { get; set; }
        void SetCachedObjects(params ObjectId[] objectIds);
        void RemoveCachedObjects(ObjectId objectId);
        bool IsObjectCached(ObjectId objectId);
        /// <summary>Adds this map's table to <paramref name="dataSet"/> when missing (with its primary key if asked).</summary>
        void UpdateSchemaInDataSet(DataSet dataSet, SchemaUpdate update);
        bool IsView { get; }
        bool IsUDFView { get; }
        IEnumerable<string> UniqueIndexes { get; }
        bool HasColumn(string column);
        bool Contains(string column);
        int GetPropertyOrdinal(string column);
        bool IsRequired(string column);
        bool IsHidden(string column);
        bool PropertyInPrimaryKey(string column);
        string[] GetUniqueIndexColumns(string indexName);
        RelationInfo GetPropertyRelationInfo(string column);
        void GetForeignRelationInfo(RelationInfo relation, out IEntityMap foreignMap, out string foreignProperty);
        System.Data.SqlDbType GetPropertySqlType(string column);
        string GetPropertyTypeName(string column);
        bool HasRelation(string name);
        RelationInfo GetRelationInfo(string name);
        Type GetPropertyType(string column);
        DataTable CreateTable();
        IEntityObjectList CreateEntityList();
        /// <summary>A list of this map's class holding <paramref name="items"/> (none when null).</summary>
        IEntityObjectList CreateEntityList(IEnumerable<IEntityObject> items);
    }

    /// <summary>
    /// A relation property of an entity class: its foreign key column and the class it leads to. The parent is the
    /// entity whose primary key the foreign key holds, the child the entity with the foreign key column.
    /// </summary>
    public class RelationInfo
    {
        public IEntityMap OwnerMap { get; set; }
        public IEntityMap ParentEntity { get { return Kind == RelationKind.ToOne ? RelatedMap : OwnerMap; } }
        public string ParentKey { get { return ParentEntity.PrimaryKeyColumn; } }
        public IEntityMap ChildEntity { get { return Kind == RelationKind.ToOne ? OwnerMap : RelatedMap; } }
        public string ChildKey { get { return ForeignKeyColumn; } }
        public Rule DeleteRule { get { return Rule.None; } }
        public string Name { get; set; }
        public RelationKind Kind { get; set; }
        /// <summary>For ToOne the column of this entity; for InverseToOne and ToMany the column of the related entity.</summary>
        public string ForeignKeyColumn { get; set; }
        public Type RelatedType { get; set; }
        public IEntityMap RelatedMap { get { return ObjectContext.EntityMapFactory.GetMap(RelatedType); } }
        public bool IsToMany { get { return Kind == RelationKind.ToMany; } }
    }

    /// <summary>What UpdateSchemaInDataSet sets on the table besides its columns.</summary>
    [Flags]
    public enum SchemaUpdate
    {
        Columns = 0,
        PrimaryKey = 1
    }

    /// <summary>Gives the entity map of a class or table.</summary>
    public interface IEntityMapFactory
    {
        IEntityMap GetMap(Type type);
        IEntityMap GetMap(Type type, bool throwIfMissing);
        IEntityMap GetMap(string tableName);
        ICollection<IEntityMap> GetAllMaps();
        IEntityObjectList<T> CreateEntityList<T>();
        IEntityObjectList<T> CreateEntityList<T>(IEnumerable<T> items);
    }
}
