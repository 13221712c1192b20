/*
 * Adds nothing to FindControlBaseService: the constructor only forwards its dependencies, so all
 * find-control behavior for this type comes from the base class.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using Neo;
using Neo.Core;
using Newtonsoft.Json.Linq;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.FindControl
{
    public class FcReimbursementRuleSetService : FindControlBaseService
    {
        public FcReimbursementRuleSetService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {

        }
    }
}
