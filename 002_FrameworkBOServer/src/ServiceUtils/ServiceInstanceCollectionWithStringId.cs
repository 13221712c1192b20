/*
 * Gives the same lookup keyed by a plain string. Find returns the first service whose InstanceType
 * attribute's InstanceId equals the requested id, and it throws NotImplementedException otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using cyviRix.Framework.CustomAttributes;

namespace FrameworkBO.Server.ServiceUtils
{
    public interface IServiceInstanceCollectionWithStringId<out T>
    {
        T Find(string instanceId);
    }

    public class ServiceInstanceCollectionWithStringId<T> : IServiceInstanceCollectionWithStringId<T>
    {
        private readonly IEnumerable<T> services;

        public ServiceInstanceCollectionWithStringId(IEnumerable<T> services)
        {
            this.services = services;
        }

        public T Find(string instanceId)
        {
            foreach (var senderService in services.Where(senderService =>
            {
                var attr = senderService.GetType().GetCustomAttribute<InstanceTypeAttribute>();
                // The comparison is ordinal and case-sensitive, so "Sms" and "sms" differ. A null
                // instanceId never matches, because Equals(null) on a non-null tag is false.
                return attr != null && attr.InstanceId != null && attr.InstanceId.Equals(instanceId);
            }))
            {
                return senderService;
            }
            throw new NotImplementedException(instanceId);
        }
    }
}
