/*
 * Declares per-context checks: whether email and text sending are enabled, whether the customer or
 * database is a test one, and the customer number.
 */
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers
{
    public interface IBatchProcessPermissions
    {
        bool IsEmailSendingEnabled(ObjectContext objectContext);
        bool IsTextMessageSendingEnabled(ObjectContext objectContext);
        bool IsTestCustomer(ObjectContext objectContext);
        bool IsTestDatabase(ObjectContext objectContext);
        string GetCustomerNumber(ObjectContext objectContext);
    }
}
