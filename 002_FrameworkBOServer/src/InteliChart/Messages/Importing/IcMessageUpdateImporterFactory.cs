/*
 * Resolves an update importer by instance id from the injected collection. An id with no match
 * throws InvalidOperationException naming the id. Callers therefore never receive null, and an
 * unknown importer name stops that import with an exception.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;

namespace FrameworkBO.Server.InteliChart.Messages.Importing
{
    public class IcMessageUpdateImporterFactory : IIcMessageUpdateImporterFactory
    {
        private readonly ServiceInstanceCollectionWithInstanceId<IIcMessageUpdateImporter> _instances;

        public IcMessageUpdateImporterFactory(
            ServiceInstanceCollectionWithInstanceId<IIcMessageUpdateImporter> instances
        )
        {
            _instances = instances;
        }

        public IIcMessageUpdateImporter GetInstance(string instanceId)
        {
            var importer = _instances.Find(instanceId);
            if (importer != null)
            {
                return importer;
            }
            throw new InvalidOperationException("IcMessageUpdateImporterFactory instance " + instanceId + " not found ");
        }
    }
}
