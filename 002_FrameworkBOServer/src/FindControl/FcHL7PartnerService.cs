/*
 * Find control service that passes its dependencies to FindControlBaseService and adds no members
 * of its own.
 */
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.FindControl
{
    public class FcHL7PartnerService : FindControlBaseService
    {
        public FcHL7PartnerService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }
    }
}
