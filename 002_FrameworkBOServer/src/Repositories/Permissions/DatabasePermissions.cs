/*
 * Decides whether the database belongs to a test customer or a test installation and, from that,
 * whether email and SMS sending are allowed. Every setting is read through the product parameter
 * repository. The customer number comes from a named parameter, and the text "test" in any case
 * maps to TestCustomerNumber. A test database is marked by a boolean parameter. On such a database
 * each channel is enabled only if its own boolean parameter, looked up by fixed id, is true.
 * Missing parameters or unset boolean values count as false.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using System;

namespace FrameworkBO.Server.Repositories.Permissions
{
    public class DatabasePermissions : IDatabasePermissions
    {
        private readonly IProductParameterRepository productParameterRepository;

        /// <summary>
        /// Customer number that identifies a test customer; GetCustomerNumber also returns it for
        /// the stored text "test".
        /// </summary>
        public const string TestCustomerNumber = "99999";
        public DatabasePermissions(IProductParameterRepository productParameterRepository)
        {
            this.productParameterRepository = productParameterRepository;
        }

        public bool IsTestCustomer()
        {
            string customerNumber = GetCustomerNumber();
            return !string.IsNullOrEmpty(customerNumber) && customerNumber.Equals(TestCustomerNumber);
        }

        public string GetCustomerNumber()
        {
            // Starts as empty so a missing parameter or null StringValue yields "" rather than
            // null, and the case-insensitive comparison below cannot throw.
            string customerNumber = "";
            cyviRix.FrameworkBO.Repositories.Models.ProductParameterDto registrationCustomerNumber = productParameterRepository.ReadByName("RegistrationCustomerNumber");
            if (registrationCustomerNumber != null)
            {
                customerNumber = registrationCustomerNumber.StringValue ?? "";
            }

            // Example: a stored value of "Test" becomes TestCustomerNumber, so IsTestCustomer
            // returns true for it just as for the constant itself.
            if (customerNumber.Equals("test", StringComparison.CurrentCultureIgnoreCase))
                customerNumber = TestCustomerNumber;

            return customerNumber;
        }

        public bool IsTestDatabase()
        {
            bool result = false;

            // Reads the license parameter by name, not the customer number; its boolean value
            // alone marks a test database.
            cyviRix.FrameworkBO.Repositories.Models.ProductParameterDto registrationCustomerNumber = productParameterRepository.ReadByName("RegistrationCustomerLicense");
            if (registrationCustomerNumber != null)
            {
                if (registrationCustomerNumber.BoolValue.HasValue)
                {
                    result = registrationCustomerNumber.BoolValue.Value;
                }
            }
            return result;
        }

        public bool IsEmailSendingEnabled()
        {
            // A non-test database always allows email. On a test database the override parameter
            // decides; for example, a test database with the override missing gives false.
            return (!this.IsTestDatabase() || IsEmailSendingEnabledForTestSystems());
        }
        public bool IsSmsMessageSendingEnabled()
        {
            // Same rule as email, using the SMS override parameter.
            return !this.IsTestDatabase() || IsSmsMessageSendingEnabledForTestSystems();
        }

        public bool IsEmailSendingEnabledForTestSystems()
        {
            bool result = false;

            // The parameter is read by a fixed uid, not by name; renaming it does not affect this
            // lookup.
            cyviRix.FrameworkBO.Repositories.Models.ProductParameterDto productParameter = productParameterRepository.Read(
                Guid.Parse("A1490363-5E84-47BF-90A6-1651FE805A34")
               );

            if (productParameter != null)
            {
                if (productParameter.BoolValue.HasValue)
                {
                    result = productParameter.BoolValue.Value;
                }
            }
            return result;
        }
        public bool IsSmsMessageSendingEnabledForTestSystems()
        {
            bool result = false;

            // Uses a different fixed uid from the email override, so each channel can be enabled
            // for test systems separately.
            cyviRix.FrameworkBO.Repositories.Models.ProductParameterDto productParameter = productParameterRepository.Read(
                Guid.Parse("69CD6FBE-40F2-4502-B992-8955F2D77BAB")
               );

            if (productParameter != null)
            {
                if (productParameter.BoolValue.HasValue)
                {
                    result = productParameter.BoolValue.Value;
                }
            }
            return result;
        }
    }
}
