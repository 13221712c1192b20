/*
 * Selects one injected service by a Guid read from the InstanceTypeAttribute on its concrete type,
 * and can fall back to a service marked as default. Every lookup scans the sequence in enumeration
 * order, so when ids or defaults repeat, the first match wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;

namespace cyviRix.FrameworkBO.Util.ServiceUtils
{
    public class InstanceTypeAsGuidIdFactory<T>: IInstanceTypeAsGuidIdFactory<T>
        where T : class
    {
        private readonly IEnumerable<T> _services;
        public InstanceTypeAsGuidIdFactory(IEnumerable<T> services)
        {
            _services = services;
        }

        public T Find(Guid instanceId)
        {
            if (instanceId == Guid.Empty)
                throw new ArgumentException("InstanceId must be a valid Guid");

            return _services.FirstOrDefault(service => DoesMatch(service, instanceId));
        }

        public T FirstOrDefault(Guid instanceId)
        {
            if (instanceId == Guid.Empty)
                throw new ArgumentException("InstanceId must be a valid Guid");

            var exactMatch = _services.FirstOrDefault(service => DoesMatch(service, instanceId));

            // The fallback is used only when no exact match exists; the result is null when there
            // is neither a match nor a default.
            return exactMatch ?? FindDefault();
        }

        public T FindDefault() => _services.Where(IsDefault).FirstOrDefault();

        private static bool DoesMatch(T service, Guid instanceId)
        {
            var attr = service.GetType().GetCustomAttribute<InstanceTypeAttribute>();

            if (attr == null || string.IsNullOrEmpty(attr.InstanceId))
                return false;

            // A failed parse leaves Guid.Empty, which never equals the caller's id because empty
            // ids were already rejected, so an unparsable attribute simply does not match.
            Guid.TryParse(attr.InstanceId, out var serviceInstanceId);
            return serviceInstanceId == instanceId;
        }

        private static bool IsDefault(T service)
        {
            var attr = service.GetType().GetCustomAttribute<InstanceTypeAttribute>();
            return attr != null && attr.IsDefault;
        }
    }

}
