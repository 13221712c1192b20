/*
 * Exposes the laboratory find control with no behavior of its own. Every operation is inherited
 * from FindControlBaseService and uses the injected dependencies.
 */
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;
namespace FrameworkBO.Server.FindControl
{
    public class FcLaboratoryService : FindControlBaseService
    {
        public FcLaboratoryService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }
    }
}
