/*
 * Provisions a Norsavia mailbox for every transmission configuration of one integration partner
 * and stores the resulting credentials. CreateMailboxes loads the configurations, applies the
 * requested test mode to each, and calls CreateMailboxForTransmissionConfiguration. That method
 * goes through GetNorsaviaNewMailboxInformation to create the mailbox and parse its settings into
 * client id, user name and password on the DTO. When the machine id is Sendgrid and only a
 * developer license key is available, GenerateOverrideMailboxAttributes supplies fixed DevTest
 * naming for the new mailbox. After creation, an integer product parameter keyed by the
 * configuration is set to zero and the configuration is saved. Every step nests its own
 * WorkflowLog under the caller's.
 */
using System;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Services.IntegrationPartner.Interfaces;
using cyviRix.FrameworkBO.Services.License;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Util;

namespace cyviRix.FrameworkBO.Services.IntegrationPartner
{
    public class IntegrationPartnerService : IIntegrationPartnerService
    {
        private readonly ITransmissionConfigurationRepository _transmissionConfigurationRepository;
        private readonly IDBContextProvider _dbContextProvider;
        private readonly IProductParameterRepository _productParameterRepository;
        private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
        private readonly IPracticeSettingsRepository _practiceSettingsRepository;


        public IntegrationPartnerService(
            IDBContextProvider dbContextProvider,
            ITransmissionConfigurationRepository transmissionConfigurationRepository,
            IProductParameterRepository productParameterRepository,
            IRegistrationCustomerLicenseService registrationCustomerLicenseService,
            IPracticeSettingsRepository practiceSettingsRepository
        )
        {
            _transmissionConfigurationRepository = transmissionConfigurationRepository;
            _dbContextProvider = dbContextProvider;
            _productParameterRepository = productParameterRepository;
            _registrationCustomerLicenseService = registrationCustomerLicenseService;
            _practiceSettingsRepository = practiceSettingsRepository;
        }

        /// <summary>
        /// Configurations are handled one at a time, and this method does not undo earlier
        /// iterations, so if a later one throws, those already saved stay saved. An empty result
        /// writes nothing.
        /// </summary>
        public void CreateMailboxes(CreateMailboxArgs createMailboxArgs)
        {
            WorkflowLog workflowTracing = WorkflowLog.Create("CreateMailboxes", createMailboxArgs.WorkflowLog);
            var transmissionConfigurations = _transmissionConfigurationRepository.ReadByIntegrationPartner(createMailboxArgs.IntegrationPartnerUid);
            foreach (var transmissionConfiguration in transmissionConfigurations)
            {
                WorkflowLog workflow = WorkflowLog.Create("TransmissionConfiguration: " + transmissionConfiguration.TransmissionConfigurationUid, workflowTracing);
                workflow.Add("TransmissionType: " + transmissionConfiguration.TransmissionType);
                // This logs the stored test mode, before the next line replaces it with the
                // requested one.
                workflow.Add("TestMode: " + transmissionConfiguration.TestMode);

                // The requested mode is set on the DTO so the save below persists it; it is also
                // passed to mailbox creation directly.
                transmissionConfiguration.TestMode = createMailboxArgs.TestMode;
                
                CreateMailboxForTransmissionConfiguration(_dbContextProvider, transmissionConfiguration, createMailboxArgs.TestMode, _registrationCustomerLicenseService, workflow);
                // Sets the integer product parameter keyed by this configuration's uid to 0 once
                // creation has returned; if creation throws, this step and the save are both
                // skipped.
                ResetMailboxCreationAttemptsRetries(transmissionConfiguration.TransmissionConfigurationUid, _productParameterRepository, workflow);

                workflow.Add("Before Save To TransmissionConfiguration");
                workflow.Add("Confirm NorsaviaClientId: " + transmissionConfiguration.NorsaviaClientId);
                // The save has to come after mailbox creation, because that step is what fills in
                // the Norsavia client id, user name and password being stored.
                _transmissionConfigurationRepository.Save(transmissionConfiguration, 3636);
                workflow.Add("After Save To TransmissionConfiguration");
            }
        }

        private static void CreateMailboxForTransmissionConfiguration(IDBContextProvider dbContextProvider, TransmissionConfigurationDto transmissionConfigurationDto, bool testMode, IRegistrationCustomerLicenseService registrationCustomerLicenseService, WorkflowLog workflowTracing)
        {
            WorkflowLog workflow = WorkflowLog.Create("CreateMailboxForTransmissionConfiguration", workflowTracing);

            var norsaviaNewMailboxInformation = GetNorsaviaNewMailboxInformation(dbContextProvider, transmissionConfigurationDto, testMode, registrationCustomerLicenseService, workflow);
            // The three credential fields are overwritten from the parsed settings, replacing
            // whatever the configuration held before.
            transmissionConfigurationDto.NorsaviaClientId = norsaviaNewMailboxInformation.ClientID;
            transmissionConfigurationDto.NorsaviaUserName = norsaviaNewMailboxInformation.Username;
            transmissionConfigurationDto.NorsaviaPassword = norsaviaNewMailboxInformation.Password;

            workflow.Add("NorsaviaClientId: " + transmissionConfigurationDto.NorsaviaClientId);
            workflow.Add("NorsaviaUserName: " + transmissionConfigurationDto.NorsaviaUserName);
            // A non-empty password is logged only as eight asterisks and an empty one as an empty
            // string, so the value itself does not enter the workflow log.
            workflow.Add("NorsaviaPassword: " + (string.IsNullOrEmpty(transmissionConfigurationDto.NorsaviaPassword) ? string.Empty : "********"));
        }

        private static NorsaviaNewMailboxInformation GetNorsaviaNewMailboxInformation(IDBContextProvider dbContextProvider, TransmissionConfigurationDto transmissionConfigurationDto, bool testMode, IRegistrationCustomerLicenseService registrationCustomerLicenseService, WorkflowLog workflowTracing)
        {
            WorkflowLog workflow = WorkflowLog.Create("GetNorsaviaNewMailboxInformation", workflowTracing);

            var overrideMailboxAttributes = GenerateOverrideMailboxAttributes(transmissionConfigurationDto, registrationCustomerLicenseService, workflow);

            workflow.Add("Before CreateMailboxNoOptionals");
            // The override argument is null unless GenerateOverrideMailboxAttributes produced
            // developer naming; the mailbox type passed here is always Unknown.
            string mailboxSettings = NorsaviaUtil.CreateMailboxNoOptionals(dbContextProvider.DBContext, NorsaviaUtil.NorsaviaMailboxType.Unknown, transmissionConfigurationDto.NorsaviaMachineId, testMode, transmissionConfigurationDto.NorsaviaMailboxCreationUrl, overrideMailboxAttributes);
            workflow.Add("After CreateMailboxNoOptionals");
            // Only whether a settings string came back is logged, not its content, which carries
            // the new credentials parsed below.
            workflow.Add("MailboxSettings: " + (string.IsNullOrEmpty(mailboxSettings) ? "(empty)" : "(received)"));

            NorsaviaNewMailboxInformation fields = NorsaviaUtil.ParseNewMailboxSettings(mailboxSettings);
            
            return fields;
        }

        private static NorsaviaUtil.OverrideMailboxAttributes GenerateOverrideMailboxAttributes(TransmissionConfigurationDto transmissionConfigurationDto, IRegistrationCustomerLicenseService registrationCustomerLicenseService, WorkflowLog workflowTracing)
        {
            WorkflowLog workflow = WorkflowLog.Create("GenerateOverrideMailboxAttributes", workflowTracing);

            // The comparison is exact and case-sensitive, so a machine id of "sendgrid" gets no
            // override.
            if (transmissionConfigurationDto.NorsaviaMachineId != "Sendgrid")
            {
                return null;
            }

            var registrationCustomerLicenseResponse = registrationCustomerLicenseService.ReadAsset("EMAILNOTIFICATION");
            // LicenseKeyAsset prefers a customer key, so the override applies only when the
            // customer license gives no key for EMAILNOTIFICATION and the developer license does.
            if ((registrationCustomerLicenseResponse.LicenseKeyAsset == null) || (!registrationCustomerLicenseResponse.LicenseKeyAsset.IsDeveloperLicense))
            {
                return null;
            }

            var overrideMailboxAttributes = BuildOverrideMailboxAttributes(registrationCustomerLicenseResponse.LicenseKeyAsset.LicenseKey);

            workflow.Add("SiteName: " + overrideMailboxAttributes.SiteName);
            workflow.Add("UserName: " + overrideMailboxAttributes.UserName);
            workflow.Add("MailboxName: " + overrideMailboxAttributes.MailboxName);
            return overrideMailboxAttributes;
        }

        /// <summary>
        /// Being public and static, it can be called without a service instance. The site name is
        /// always DevTest; seedGuid, when given, is passed to GenerateUserName.
        /// </summary>
        public static NorsaviaUtil.OverrideMailboxAttributes BuildOverrideMailboxAttributes(string apiKey, Guid? seedGuid = null)
        {
            var siteName = "DevTest";
            var shortName = NorsaviaUtil.GenerateShortName(siteName);
            var userName = NorsaviaUtil.GenerateUserName(shortName, seedGuid);
            var siteKey = GetSiteKeyOverrideFromApi(apiKey);
            var mailboxName = NorsaviaUtil.GenerateMailboxName(shortName, siteKey);

            return new NorsaviaUtil.OverrideMailboxAttributes()
            {
                SiteName = siteName,
                UserName = userName,
                MailboxName = mailboxName
            };
        }

        private static string GetSiteKeyOverrideFromApi(string apiKey)
        {
            // A key that is null, empty or under 30 characters gets a new random GUID string as
            // its site key on each call; 30 or more characters derives the site key from the key
            // itself.
            if (string.IsNullOrEmpty(apiKey) || (apiKey.Length < 30))
            {
                return Guid.NewGuid().ToString();
            }

            var encodedKey = NorsaviaUtil.GenerateShortName(apiKey);
            // Substring throws ArgumentOutOfRangeException if GenerateShortName returns fewer than
            // 25 characters.
            return encodedKey.Substring(0, 25);
        }

        private static void ResetMailboxCreationAttemptsRetries(Guid transmissionConfigurationUid, IProductParameterRepository productParameterRepository, WorkflowLog workflowTracing)
        {
            WorkflowLog workflow = WorkflowLog.Create("ResetMailboxCreationAttemptsRetries", workflowTracing);

            // The value is set to 0 whatever it held before, keyed by the configuration uid.
            productParameterRepository.SetIntegerValue(transmissionConfigurationUid, 0);
        }
    }
}
