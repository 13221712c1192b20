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
        IList<RelationInfo> Relations { get; }
        bool HasColumn(string column);
        bool HasRelation(string name);
        RelationInfo GetRelationInfo(string name);
        Type GetPropertyType(string column);
        DataTable CreateTable();
        IEntityObjectList CreateEntityList();
    }

    /// <summary>A relation property of an entity class: its foreign key column and the class it leads to.</summary>
    public class RelationInfo
    {
        public string Name { get; set; }
        public RelationKind Kind { get; set; }
        /// <summary>For ToOne the column of this entity; for InverseToOne and ToMany the column of the related entity.</summary>
        public string ForeignKeyColumn { get; set; }
        public Type RelatedType { get; set; }
        public IEntityMap RelatedMap { get { return ObjectContext.EntityMapFactory.GetMap(RelatedType); } }
        public bool IsToMany { get { return Kind == RelationKind.ToMany; } }
    }

    /// <summary>Gives the entity map of a class or table.</summary>
    public interface IEntityMapFactory
    {
        IEntityMap GetMap(Type type);
        IEntityMap GetMap(Type type, bool throwIfMissing);
        IEntityMap GetMap(string tableName);
        ICollection<IEntityMap> GetAllMaps();
        IEntityObjectList<T> CreateEntityList<T>();
    }
}
