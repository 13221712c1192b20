/*
 * Chooses the resend action registered under the request's API name, and otherwise falls back to a
 * generic action picked by how many identifiers the request carries.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;

namespace cyviRix.FrameworkBO.InteliChart.Payloads
{
    public class ForcePayloadResendFactory : IForcePayloadResendFactory
    {
        private readonly ServiceInstanceCollectionWithInstanceId<IForcePayloadResendAction> _instances;

        public ForcePayloadResendFactory(ServiceInstanceCollectionWithInstanceId<IForcePayloadResendAction> instances)
        {
            _instances = instances;
        }

        public IForcePayloadResendAction GetInstance(IcTransactedIdentifierParameters tip)
        {
            // An API name is required because it is the lookup key.
            if (string.IsNullOrEmpty(tip.ApiName))
                throw new ArgumentException("ForcePayloadResendFactory ApiName is required'.");

            IForcePayloadResendAction instance = _instances.Find(tip.ApiName);
            return instance ?? GetDefault(tip);
        }

        private IForcePayloadResendAction GetDefault(IcTransactedIdentifierParameters tip)
        {
            // One identifier selects "Default". Any other count, zero included, selects
            // "DefaultWith2Identifiers", which returns 0 unless there are exactly two.
            return _instances.Find(tip.Parameters.Count == 1 ? "Default" : "DefaultWith2Identifiers");
        }
    }
}
