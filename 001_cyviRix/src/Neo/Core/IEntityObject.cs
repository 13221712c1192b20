using System.Data;

namespace Neo.Core
{
    /// <summary>
    /// An entity object: one row of its entity map's table, held by one object context.
    /// </summary>
    public interface IEntityObject : IGeneralObject
    {
        DataRow Row { get; }
        IEntityMap EntityMap { get; }
        bool IsDeleted { get; }
        object[] PrimaryKeyValues { get; }
        object GetPrimaryKeyValue();
        object GetPropertyPath(string path, bool throwIfMissing = true);
        bool SetPropertyIfDifferent(string propertyName, object value);
        bool SetPropertyPathIfDifferent(string path, object value);
        void Delete();
    }

    /// <summary>An object whose properties are read and set by name (every entity object).</summary>
    public interface IGeneralObject
    {
        ObjectContext Context { get; }
        T GetPrimaryKeyValue<T>();
        object GetProperty(string propertyName);
        T GetProperty<T>(string propertyName);
        void SetProperty(string propertyName, object value);
        bool IsDBNullValue(string column);
    }
}
