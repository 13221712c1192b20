using cyviRix.Framework;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    /// <summary>
    /// Customer and database flags that gate outbound messaging.
    /// </summary>
    public interface IDatabasePermissions
    {
        /// <summary>
        /// Determines if the customer is a test customer.
        /// </summary>
        /// <returns>True if the customer is a test customer.</returns>
        bool IsTestCustomer();

        /// <summary>
        /// Determines if the database is an internal cyvirix database which indicates that the database is used primarily for demonstration and testing.
        /// </summary>
        /// <returns>True if the database is a test database.</returns>
        bool IsTestDatabase();

        /// <summary>
        /// Gets the customer number for the database.
        /// </summary>
        /// <returns>The customer number for the database.</returns>
        string GetCustomerNumber();

        /// <summary>
        /// Checks the customer number and test customer flag to determine if sending of emails is enabled.
        /// </summary>
        bool IsEmailSendingEnabled();

        /// <summary>
        /// Checks the customer number and test customer flag to determine if sending of sms messages is enabled.
        /// </summary>
        bool IsSmsMessageSendingEnabled();

        /// <summary>
        /// These decide sending on test systems, separate from the checks for live customers.
        /// </summary>
        bool IsEmailSendingEnabledForTestSystems();

        bool IsSmsMessageSendingEnabledForTestSystems();
    }
}
