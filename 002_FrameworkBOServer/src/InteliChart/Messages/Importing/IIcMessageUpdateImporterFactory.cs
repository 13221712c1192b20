/*
 * Returns an importer chosen by an instance id string; the importers are
 * IServiceInstanceWithInstanceId.
 */
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Messages.Importing
{
    public interface IIcMessageUpdateImporterFactory
    {
        IIcMessageUpdateImporter GetInstance(string instanceId);
    }
}
