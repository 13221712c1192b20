using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;

namespace FrameworkBO.Server.Util
{
    /// <summary>
    ///     Factory to query for a class of T by instance type. Instance types support the A/B service deployment
    ///     pattern.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class InstanceTypeAsGuidIdFactory<T> : IInstanceTypeAsGuidIdFactory<T> where T : class
    {
        private readonly IEnumerable<T> _services;

        public InstanceTypeAsGuidIdFactory(IEnumerable<T> services)
        {
            _services = services;
        }

        /// <summary>
        ///     A variant of Default that returns only a service that matches the given InstanceId.
        ///     Null is returned if no class object is found that matches the given InstanceId.
        /// </summary>
        /// <param name="instanceId">Guid id of an instance type. May be received from a client using an instance header</param>
        /// <returns>The matching T typed class or null</returns>
        public T Find(Guid instanceId)
        {
            // Guid.Empty is rejected, so it can never match an attribute whose InstanceId fails to
            // parse.
            if(instanceId == Guid.Empty)
            {
                throw new ArgumentException("InstanceId must be a valid Guid");
            }
            return _services.FirstOrDefault(service => DoesMatch(service, instanceId));
        }


        /// <summary>
        ///     Returns the service that matches the given instance id or the service with a default match type.
        /// </summary>
        /// <param name="instanceId">Guid id of an instance type. May be received from a client using an instance header</param>
        /// <returns>The appropriate instance of T if exists</returns>
        public T FirstOrDefault(Guid instanceId)
        {
            if (instanceId == Guid.Empty)
            {
                throw new ArgumentException("InstanceId must be a valid Guid");
            }

            var serviceResult = _services.FirstOrDefault(service => DoesMatch(service, instanceId));
            // Falls back to the default-flagged service when no instance id matches; this can
            // still be null.
            return serviceResult ?? FindDefault();
        }

        /// <summary>
        ///     Finds the service instance with a default flag.
        ///     Null is returned when no such service exists.
        /// </summary>
        /// <returns></returns>
        public T FindDefault()
        {
            // When several services carry the default flag, the first in the injected order wins.
            return _services.Where(IsDefault).FirstOrDefault();
        }

        private static bool DoesMatch(T service, Guid instanceId)
        {
            var instanceTypeAttribute = service.GetType().GetCustomAttribute<InstanceTypeAttribute>();
            // A service without the attribute or without an InstanceId never matches by id.
            if (instanceTypeAttribute == null || string.IsNullOrEmpty(instanceTypeAttribute.InstanceId))
                return false;

            // An unparsable InstanceId becomes Guid.Empty, which Find and FirstOrDefault never
            // accept.
            Guid.TryParse(instanceTypeAttribute.InstanceId, out Guid attrInstanceId);
            return attrInstanceId == instanceId;
        }

        private static bool IsDefault(T service) {
            var instanceTypeAttribute = service.GetType().GetCustomAttribute<InstanceTypeAttribute>();
            return instanceTypeAttribute != null && instanceTypeAttribute.IsDefault;
        }
    }
}
