/*
 * Picks, from a supplied set of implementations, the one whose InstanceType attribute names a
 * requested enum value, so callers can select a service by an enum key. Find enumerates the
 * sequence lazily on every call and reads attributes by reflection. It throws
 * NotImplementedException carrying the value's name when no implementation matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FrameworkBO.Server.ServiceUtils
{
    public interface IServiceInstanceCollectionWithEnumId<out T, in T2>
    {
        T Find(T2 instanceId);
    }

    public class ServiceInstanceCollectionWithEnumId<T, TEnum> : IServiceInstanceCollectionWithEnumId<T, TEnum>
    where TEnum : struct, IConvertible
    {
        private readonly IEnumerable<T> services;

        public ServiceInstanceCollectionWithEnumId(IEnumerable<T> services)
        {
            this.services = services;
        }

        public T Find(TEnum instanceId)
        {
            // The generic constraint cannot limit TEnum to enums, so this check runs on every
            // call, before any service is inspected.
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum must be an enumerated type");
            }

            // The first match in enumeration order wins, and later implementations tagged with the
            // same value are never returned.
            foreach (var service in services.Where(service =>
            {
                var attr = service.GetType().GetCustomAttribute<cyviRix.Framework.CustomAttributes.InstanceTypeAttribute>();
                // Implementations without the attribute never match, and a tag that does
                // not parse as a TEnum name or number never matches.
                var hasConvertion = Enum.TryParse(attr?.InstanceId, true, out TEnum type);
                // Names are compared rather than the raw tags. A tag written as a number, such as
                // "1", therefore matches whichever member has value 1, because TryParse yields
                // that member and ToString gives its name.
                return hasConvertion && type.ToString().Equals(instanceId.ToString(), StringComparison.InvariantCultureIgnoreCase);
            }))
            {
                return service;

            }

            throw new NotImplementedException(instanceId.ToString());
        }
    }
}
