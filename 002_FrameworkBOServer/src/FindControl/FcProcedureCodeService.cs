/*
 * Find control service for procedure codes; it adds no members, so all its behavior comes from
 * FindControlBaseService.
 */
using System.Dynamic;
using AppService.Frameworks.Core;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcProcedureCodeService: FindControlBaseService
    {
        public FcProcedureCodeService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }
    }
}
