/*
 * Extends IStartupService with a Setup step that receives the service configuration and the server
 * runtime context, plus a SetupInfo XElement.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using System.Web;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IHttpStartupService : IStartupService
    {
        void Setup(ServiceConfiguration serviceConfiguration, ServerRuntimeContext serverRuntimeContext);
        XElement SetupInfo { get; }
    }
}
