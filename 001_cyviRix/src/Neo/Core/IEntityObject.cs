using System.Data;

namespace Neo.Core
{
    /// <summary>
    /// An entity object: one row of its entity map's table, held by one object context.
    /// </summary>
    public interface IEntityObject
    {
        ObjectContext Context { get; }
        DataRow Row { get; }
        IEntityMap EntityMap { get; }
        bool IsDeleted { get; }
        object[] PrimaryKeyValues { get; }
        object GetPrimaryKeyValue();
        T GetPrimaryKeyValue<T>();
        object GetProperty(string propertyName);
        T GetProperty<T>(string propertyName);
        object GetPropertyPath(string path, bool throwIfMissing = true);
        void SetProperty(string propertyName, object value);
        bool SetPropertyIfDifferent(string propertyName, object value);
        bool SetPropertyPathIfDifferent(string path, object value);
        bool IsDBNullValue(string column);
        void Delete();
    }
}
