/*
 * Provides a find-control service that adds nothing of its own: all of its behaviour comes from
 * FindControlBaseService, built from the shared dependencies.
 */
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json.Linq;
using AppService.Core.Models.FindControl;
namespace FrameworkBO.Server.FindControl {
    public class FcElectronicPayerService : FindControlBaseService {
        public FcElectronicPayerService(FindControlBaseServiceDependencies dependencies) : base(dependencies) {
        }
    }
}
