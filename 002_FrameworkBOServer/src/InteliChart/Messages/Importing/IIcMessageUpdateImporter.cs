/*
 * Instance-keyed importer that takes a JSON string and returns a bool outcome.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Messages.Importing
{
    public interface IIcMessageUpdateImporter : IServiceInstanceWithInstanceId
    {
        bool Import(string importedJson);
    }
}
