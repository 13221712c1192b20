/*
 * Declares how an IEmailSvc is obtained for a given ObjectContext.
 */
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IEmailSvcFactory
    {
        IEmailSvc GetEmailSvc(ObjectContext objectContext);
    }
}
