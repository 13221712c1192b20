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
        object GetProperty(string propertyName);
        void SetProperty(string propertyName, object value);
        void Delete();
    }
}
