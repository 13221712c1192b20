/*
 * Answers licensing and test-system questions from product parameters read through the injected
 * repository. It reports whether this is the test customer, whether the database is a test
 * database, and whether email and SMS sending are allowed. Nothing is cached, so every call reads
 * the parameters again. The two sending checks combine the test-database flag with a test flag for
 * each channel, and a missing parameter or a null flag counts as false.
 */
using System;
using cyviRix.FrameworkBO.Repositories.Interfaces;

namespace cyviRix.FrameworkBO.Repositories.Permissions
{
    public class DatabasePermissions : IDatabasePermissions
    {
        private readonly IProductParameterRepository productParameterRepository;

        public DatabasePermissions(IProductParameterRepository productParameterRepository)
        {
            this.productParameterRepository = productParameterRepository;
        }

        public const string TestCustomerNumber = "99999";

        /// <summary>
        /// True for a stored customer number of 99999, and also for "test" in any letter case,
        /// because GetCustomerNumber turns that into 99999.
        /// </summary>
        public bool IsTestCustomer()
        {
            string customerNumber = GetCustomerNumber();
            return (!string.IsNullOrEmpty(customerNumber) && customerNumber.Equals(TestCustomerNumber));
        }

        /// <summary>
        /// A missing parameter yields an empty string; otherwise the stored StringValue is
        /// returned, and that value may be null.
        /// </summary>
        public string GetCustomerNumber()
        {
            string customerNumber = "";
            var productParameter = productParameterRepository.ReadByName("RegistrationCustomerNumber");
            if (productParameter != null)
            {
                customerNumber = productParameter.StringValue;
            }

            // Example: a stored value of "Test" becomes "99999", so callers treat it exactly like
            // the test number itself.
            if (string.Equals(customerNumber, "test", StringComparison.CurrentCultureIgnoreCase))
            {
                customerNumber = TestCustomerNumber;
            }

            return customerNumber;
        }

        /// <summary>
        /// A missing RegistrationCustomerLicense parameter and a null BoolValue both mean the
        /// database is not a test database.
        /// </summary>
        public bool IsTestDatabase()
        {
            bool isTestDatabase = false;
            var productParameter = productParameterRepository.ReadByName("RegistrationCustomerLicense");
            if (productParameter != null)
            {
                if (productParameter.BoolValue != null)
                {
                    isTestDatabase = productParameter.BoolValue.Value;
                }
            }
            return isTestDatabase;
        }

        public bool IsEmailSendingEnabled()
        {
            // A non-test database may always send, and the test flag is not even read then.
            // Example: on a test database whose email test flag is false, this returns false.
            return !IsTestDatabase() || IsEmailSendingEnabledForTestSystems();
        }

        public bool IsSmsMessageSendingEnabled()
        {
            // Same rule as for email, but it uses the SMS test flag.
            return !IsTestDatabase() || IsSmsMessageSendingEnabledForTestSystems();
        }

        public bool IsEmailSendingEnabledForTestSystems()
        {
            bool isEmailSendingEnabledForTestSystems = false; //If not present, this defaults to false.
            var productParameter = productParameterRepository.Read(Guid.Parse("A1490363-5E84-47BF-90A6-1651FE805A34")); //PRM_EmailSendingTestConfigUid
            if (productParameter != null)
            {
                if (productParameter.BoolValue != null)
                {
                    isEmailSendingEnabledForTestSystems = productParameter.BoolValue.Value;
                }
            }
            return isEmailSendingEnabledForTestSystems;
        }

        public bool IsSmsMessageSendingEnabledForTestSystems()
        {
            bool isSmsMessageSendingEnabledForTestSystems = false; //If not present, this defaults to false.
            var productParameter = productParameterRepository.Read(Guid.Parse("69CD6FBE-40F2-4502-B992-8955F2D77BAB")); //PRM_SmsMessageSendingTestConfigUid
            if (productParameter != null)
            {
                if (productParameter.BoolValue != null)
                {
                    isSmsMessageSendingEnabledForTestSystems = productParameter.BoolValue.Value;
                }
            }
            return isSmsMessageSendingEnabledForTestSystems;
        }
    }
}
