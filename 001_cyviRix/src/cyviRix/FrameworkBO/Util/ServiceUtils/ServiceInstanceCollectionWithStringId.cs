using System.Collections.Generic;
using System.Reflection;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;

namespace cyviRix.FrameworkBO.Util.ServiceUtils
{
    /// <summary>
    /// Provides logic for finding Generic Service Objects.
    /// Each Service Object must have an InstanceTypeAttribute to be located in the collection, or to be selected in Dependency Injection Services
    /// </summary>
    /// <typeparam name="T">Generic Service Object that has an InstanceTypeAttribute to specify the Service Type</typeparam>
    public class ServiceInstanceCollectionWithStringId<T>: IServiceInstanceCollectionWithStringId<T>
    {
        private readonly IDictionary<string, T> instances;

        /// <summary>
        /// Builds the whole index up front, so a bad registration fails when the collection is
        /// created rather than on lookup.
        /// </summary>
        public ServiceInstanceCollectionWithStringId(IEnumerable<T> services)
        {
            instances = new Dictionary<string, T>();
            foreach (var item in services)
            {
                var type = item.GetType();
                var typeInfo = type.GetCustomAttribute<InstanceTypeAttribute>();
                if (typeInfo == null)
                {
                    // Every service must carry InstanceTypeAttribute, or construction stops here.
                    throw new DeveloperException("ServiceInstanceCollectionWithStringId - Service does not implement InstanceTypeAttribute " + type.FullName + " " + type.GetInterfaceNames());
            
                }

                // Keys use the default case-sensitive comparer. Two services with the same id, or
                // a null id, make Add throw.
                instances.Add(typeInfo.InstanceId, item);
            }
        }

        public T Find(string instanceId)
        {
            // Returns default(T), null for reference types, when the id is unknown; the id must
            // not be null.
            instances.TryGetValue(instanceId, out var result);
            return result;
        }

        /// <summary>
        /// Reads the id straight from the service's attribute, so it works without building a
        /// collection.
        /// </summary>
        public static string GetInstanceId(T service)
        {
            var typeInfo = service.GetType();

            var instanceTypeAttribute = typeInfo.GetCustomAttribute<InstanceTypeAttribute>();
            if (instanceTypeAttribute == null)
            {
                throw new DeveloperException("Service is Missing InstanceType Attribute!");
            }

            return instanceTypeAttribute.InstanceId;
        }
    }
}
