using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;

namespace cyviRix.FrameworkBO.Util.ServiceUtils
{
    /// <summary>
    /// Provides logic for finding Generic Service Objects.
    /// Each Service Object must have an InstanceTypeAttribute to be located in the collection, or to be selected in Dependency Injection Services
    /// </summary>
    /// <typeparam name="T">Generic Service Object that has an InstanceTypeAttribute to specify the Service Type</typeparam>
    public class ServiceInstanceCollectionWithEnumId<T, TEnum> : IServiceInstanceCollectionWithEnumId<T, TEnum>
        where TEnum : struct, IConvertible
    {
        private readonly IEnumerable<T> services;

        public ServiceInstanceCollectionWithEnumId(IEnumerable<T> services)
        {
            this.services = services;
        }

        /// <summary>
        /// Matches by enum name ignoring case, so an attribute id "Primary" matches the value named
        /// PRIMARY. The first match in the list wins.
        /// </summary>
        public T Find(TEnum instanceId)
        {
            // Checked at call time, so a non-enum struct type fails only when Find is used.
            if (!typeof(TEnum).IsEnum)
                throw new ArgumentException("TEnum must be an enumerated type");

            foreach (var service in services.Where(service =>
            {
                var attr = service.GetType().GetCustomAttribute<InstanceTypeAttribute>();
                return Enum.TryParse(attr?.InstanceId, true, out TEnum serviceInstanceId) && serviceInstanceId.ToString().Equals(instanceId.ToString(), StringComparison.InvariantCultureIgnoreCase);
            }))
            {
                return service;
            }

            // Having no matching service is reported as an exception rather than a null result.
            throw new NotImplementedException(instanceId.ToString());
        }
    }
}
