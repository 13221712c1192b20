/*
 * Declares awaitable forms of the context's fetch, save and scalar calls. ObjectContext implements
 * each one by running the matching synchronous method at once and wrapping its result in an
 * already completed task with Task.FromResult. Nothing runs on another thread, and any exception
 * escapes from the call itself rather than from awaiting the task.
 */
using System.Threading.Tasks;

namespace Neo.Core
{
    /// <summary>The awaitable calls of an object context.</summary>
    public interface IObjectContextAsync
    {
        Task<IEntityObject> GetObjectAsync(IFetchSpecification fetchSpec);
        Task<T> GetObjectAsync<T>(IFetchSpecification fetchSpec);
        Task<T> GetObjectAsync<T>(FetchSpecification<T> fetchSpec);
        Task<IEntityObjectList<T>> GetObjectsAsync<T>(IFetchSpecification fetchSpec);
        Task<IEntityObjectList<T>> GetObjectsAsync<T>(IFetchSpecification fetchSpec, bool replace, GetObjectsRules rules, int timeout);
        Task<IEntityObjectList<T>> GetObjectsAsync<T>(string storedProcedure, params object[] parameters);
        Task SaveChangesAsync(bool bypassBusinessRules = false, int timeout = 30, string auditDescription = null);
        Task<T> ExecuteScalarAsync<T>(IDataStoreCommand command);
    }

    public partial class ObjectContext : IObjectContextAsync
    {
        public Task<IEntityObject> GetObjectAsync(IFetchSpecification fetchSpec) { return Task.FromResult(GetObject(fetchSpec)); }
        public Task<T> GetObjectAsync<T>(IFetchSpecification fetchSpec) { return Task.FromResult(GetObject<T>(fetchSpec)); }
        public Task<T> GetObjectAsync<T>(FetchSpecification<T> fetchSpec) { return Task.FromResult(GetObject<T>(fetchSpec)); }
        public Task<IEntityObjectList<T>> GetObjectsAsync<T>(IFetchSpecification fetchSpec) { return Task.FromResult(GetObjects<T>(fetchSpec)); }
        /// <summary>
        /// A direct cast, so it throws InvalidCastException when the returned list does not
        /// implement IEntityObjectList&lt;T&gt;.
        /// </summary>
        public Task<IEntityObjectList<T>> GetObjectsAsync<T>(IFetchSpecification fetchSpec, bool replace, GetObjectsRules rules, int timeout) { return Task.FromResult((IEntityObjectList<T>)GetObjects(fetchSpec, replace, rules, timeout)); }
        public Task<IEntityObjectList<T>> GetObjectsAsync<T>(string storedProcedure, params object[] parameters) { return Task.FromResult(FetchEntityList<T>(storedProcedure, parameters)); }
        /// <summary>
        /// Task.FromResult(0) serves as the completed Task for the void SaveChanges. The default
        /// values repeat the interface's own defaults.
        /// </summary>
        public Task SaveChangesAsync(bool bypassBusinessRules = false, int timeout = 30, string auditDescription = null) { SaveChanges(bypassBusinessRules, timeout, auditDescription); return Task.FromResult(0); }
        /// <summary>
        /// Unboxing cast: it throws when the scalar is not a T, for example a null or DBNull result
        /// with a value type T.
        /// </summary>
        public Task<T> ExecuteScalarAsync<T>(IDataStoreCommand command) { return Task.FromResult((T)ExecuteScalar(command)); }
    }
}
