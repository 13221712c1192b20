/*
 * Indexes the injected services by their own InstanceId property once, at construction, so that
 * later lookups are dictionary reads rather than scans.
 */
using System.Collections.Generic;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;

namespace cyviRix.FrameworkBO.Util.ServiceUtils
{
    public class ServiceInstanceCollectionWithInstanceId<T> : IServiceInstanceCollectionWithStringId<T> where T : IServiceInstanceWithInstanceId
    {
        private readonly IDictionary<string, T> _instances;
        public ServiceInstanceCollectionWithInstanceId(IEnumerable<T> services)
        {
            _instances = new Dictionary<string, T>();
            foreach (var item in services)
            {
                var instanceService = (IServiceInstanceWithInstanceId) item;
                if (instanceService == null)
                {
                    var type = item.GetType();
                    throw new DeveloperException("ServiceInstanceCollectionWithInstanceId - Service does not implement IServiceInstanceWithInstanceId " + type.FullName + " " + type.GetInterfaceNames());
                }

                // Dictionary.Add throws when two services report the same InstanceId or when an
                // InstanceId is null, so such a collection fails at construction.
                _instances.Add(instanceService.InstanceId, item);
            }
        }

        public T Find(string instanceId)
        {
            // An unknown id yields default(T) rather than an exception; a null id makes
            // TryGetValue throw.
            _instances.TryGetValue(instanceId, out T result);
            return result;
        }
    }
}
