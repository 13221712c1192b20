/*
 * Exposes the formatting template list to the find control. It adds nothing beyond passing its
 * dependencies to FindControlBaseService, which supplies every operation.
 */
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FcListFormattingTemplateService : FindControlBaseService
    {
        public FcListFormattingTemplateService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }
    }
}
