/*
 * Provisions a mailbox for each transmission configuration of an integration partner and stores
 * the resulting credentials. CreateMailboxes reads the partner's configurations and handles them
 * one at a time. It overwrites each configuration's test mode from the arguments and asks
 * NorsaviaUtil to create a mailbox. It then copies the parsed client id, user name and password
 * onto the DTO, resets an integer product parameter to zero and saves the DTO. Override mailbox
 * attributes are built only for one machine id with a developer license; otherwise null is passed,
 * and each step writes to a nested WorkflowLog with secrets masked.
 */
using System;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.IntegrationPartner;
using cyviRix.FrameworkBO.Services.IntegrationPartner.Interfaces;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Util;
using static cyviRix.FrameworkBO.Util.NorsaviaUtil;

namespace FrameworkBO.Server.IntegrationPartner;

public class IntegrationPartnerService : IIntegrationPartnerService
{
    private readonly ITransmissionConfigurationRepository _transmissionConfigurationRepository;
    private readonly IAppServerDbContext _appServerDbContext;
    private readonly IProductParameterRepository _productParameterRepository;
    private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;

    #region Constructor

    public IntegrationPartnerService(
        IAppServerDbContext appServerDbContext,
        ITransmissionConfigurationRepository transmissionConfigurationRepository,
        IProductParameterRepository productParameterRepository,
        IRegistrationCustomerLicenseService registrationCustomerLicenseService)
    {
        _transmissionConfigurationRepository = transmissionConfigurationRepository;
        _appServerDbContext = appServerDbContext;
        _productParameterRepository = productParameterRepository;
        _registrationCustomerLicenseService = registrationCustomerLicenseService;
    }

    #endregion

    #region CreateMailbox

    public void CreateMailboxes(CreateMailboxArgs createMailboxArgs)
    {
        var workflowLog = WorkflowLog.Create("CreateMailboxes", createMailboxArgs.WorkflowLog);

        var transmissionConfigurations =
            _transmissionConfigurationRepository.ReadByIntegrationPartner(createMailboxArgs.IntegrationPartnerUid);

        foreach (var transmissionConfigurationDto in transmissionConfigurations)
        {
            // Each configuration gets its own child log under the caller's log, so its steps are
            // grouped by configuration uid.
            var childWorkflowLog =
                WorkflowLog.Create($"TransmissionConfiguration: {transmissionConfigurationDto.TransmissionConfigurationUid}", workflowLog);
            childWorkflowLog.Add("TransmissionType: " + transmissionConfigurationDto.TransmissionType);
            // This logs the stored test mode before the next line replaces it, so the log shows
            // the previous value.
            childWorkflowLog.Add($"TestMode: {transmissionConfigurationDto.TestMode}");

            // The requested test mode is both passed to the mailbox call and stored on the DTO, so
            // the saved configuration records the mode the mailbox was created in.
            transmissionConfigurationDto.TestMode = createMailboxArgs.TestMode;

            // The DTO is changed in place and saved only further down, so an exception here leaves
            // this configuration unsaved and ends the loop for the remaining ones.
            CreateMailboxForTransmissionConfiguration(
                _appServerDbContext, transmissionConfigurationDto, createMailboxArgs.TestMode, _registrationCustomerLicenseService, childWorkflowLog);

            // The reset happens before the save, keyed by the configuration's uid rather than by
            // the DTO.
            ResetMailboxCreationAttemptsRetries(transmissionConfigurationDto.TransmissionConfigurationUid,
                _productParameterRepository, childWorkflowLog);

            childWorkflowLog.Add("Before Save To TransmissionConfiguration");
            childWorkflowLog.Add("Confirm NorsaviaClientId: " + transmissionConfigurationDto.NorsaviaClientId);
            _transmissionConfigurationRepository.Save(transmissionConfigurationDto, 3636);
            childWorkflowLog.Add("After Save To TransmissionConfiguration");
        }
    }

    private static void CreateMailboxForTransmissionConfiguration(IAppServerDbContext appServerDbContext,
        TransmissionConfigurationDto transmissionConfigurationDto, bool testMode, IRegistrationCustomerLicenseService registrationCustomerLicenseService, WorkflowLog workflowLog)
    {
        var localWorkflowLog = WorkflowLog.Create("CreateMailboxForTransmissionConfiguration", workflowLog);

        var norsaviaNewMailboxInformation =
          GetNorsaviaNewMailboxInformation(appServerDbContext, transmissionConfigurationDto, testMode, registrationCustomerLicenseService, localWorkflowLog);

        // The parsed values overwrite any credentials the DTO held before.
        transmissionConfigurationDto.NorsaviaClientId = norsaviaNewMailboxInformation.ClientID;
        transmissionConfigurationDto.NorsaviaUserName = norsaviaNewMailboxInformation.Username;
        transmissionConfigurationDto.NorsaviaPassword = norsaviaNewMailboxInformation.Password;
        localWorkflowLog.Add("NorsaviaClientId: " + transmissionConfigurationDto.NorsaviaClientId);
        localWorkflowLog.Add("NorsaviaUserName: " + transmissionConfigurationDto.NorsaviaUserName);
        // The password itself is not written to the log, only a mask.
        localWorkflowLog.Add("NorsaviaPassword: ********");
    }

    private static NorsaviaNewMailboxInformation GetNorsaviaNewMailboxInformation(
        IAppServerDbContext appServerDbContext,
        TransmissionConfigurationDto transmissionConfigurationDto, bool testMode,
        IRegistrationCustomerLicenseService registrationCustomerLicenseService, WorkflowLog workflowLog)
    {
        var localWorkflowLog = WorkflowLog.Create("GetNorsaviaNewMailboxInformation", workflowLog);
        // Every mailbox created through this path uses the Generic type.
        var norsaviaMailboxType = NorsaviaMailboxType.Generic;

        var overrideMailboxAttributes =
            GenerateOverrideMailboxAttributes(transmissionConfigurationDto, registrationCustomerLicenseService, localWorkflowLog);

        localWorkflowLog.Add("Before CreateMailboxNoOptionals");
        // The override attributes may be null and are passed on as they are.
        var mailboxSettings = NorsaviaUtil.CreateMailboxNoOptionals(appServerDbContext.DBContext, norsaviaMailboxType,
            transmissionConfigurationDto.NorsaviaMachineId, testMode,
            transmissionConfigurationDto.NorsaviaMailboxCreationUrl,
            overrideMailboxAttributes);
        localWorkflowLog.Add("After CreateMailboxNoOptionals");
        localWorkflowLog.Add("MailboxSettings: ********");

        return NorsaviaUtil.ParseNewMailboxSettings(mailboxSettings);
    }

    private static OverrideMailboxAttributes GenerateOverrideMailboxAttributes(
        TransmissionConfigurationDto transmissionConfigurationDto,
        IRegistrationCustomerLicenseService registrationCustomerLicenseService, WorkflowLog workflowLog)
    {
        var localWorkflowLog = WorkflowLog.Create("GenerateOverrideMailboxAttributes", workflowLog);

        // Only the single machine id tested here can get override attributes; every other machine
        // id receives null.
        if (transmissionConfigurationDto.NorsaviaMachineId != "Sendgrid")
        {
            return null;
        }

        var registrationCustomerLicenseResponse = registrationCustomerLicenseService.ReadAsset("EMAILNOTIFICATION");

        // A missing license key asset or a non-developer license also gives null, so only
        // developer licenses receive the fixed test site name and a key-derived mailbox name.
        if (registrationCustomerLicenseResponse.LicenseKeyAsset == null || registrationCustomerLicenseResponse.LicenseKeyAsset.IsDeveloperLicense == false)
        {
            return null;
        }

        var overrideMailboxAttributes = BuildOverrideMailboxAttributes(registrationCustomerLicenseResponse.LicenseKeyAsset.LicenseKey);

        localWorkflowLog.Add($"SiteName: {overrideMailboxAttributes.SiteName}");
        localWorkflowLog.Add($"UserName: {overrideMailboxAttributes.UserName}");
        localWorkflowLog.Add($"MailboxName: {overrideMailboxAttributes.MailboxName}");
        return overrideMailboxAttributes;
    }

    public static OverrideMailboxAttributes BuildOverrideMailboxAttributes(string apiKey, Guid? seedGuid = null)
    {
        // The site name is fixed, so every override shares the same short site name; the optional
        // seedGuid is handed to the user name generator.
        string siteName = "DevTest";
        string siteNameShort = NorsaviaUtil.GenerateShortName(siteName);
        string userName = NorsaviaUtil.GenerateUserName(siteNameShort, seedGuid);
        // The mailbox name combines the short site name with a key derived from the API key,
        // traced in GetSiteKeyOverrideFromApi.
        string siteKeyOverride = GetSiteKeyOverrideFromApi(apiKey);
        string mailboxName = NorsaviaUtil.GenerateMailboxName(siteNameShort, siteKeyOverride);

        var overrideMailboxAttributes = new OverrideMailboxAttributes
        {
            SiteName = siteName,
            UserName = userName,
            MailboxName = mailboxName
        };
        return overrideMailboxAttributes;
    }

    private static string GetSiteKeyOverrideFromApi(string apiKey)
    {
        // An empty key or one under 30 characters gets a fresh random Guid string, so the mailbox
        // name then differs on each call; for example, a 20-character key takes this branch.
        if (string.IsNullOrEmpty(apiKey) || apiKey.Length < 30)
        {
            return Guid.NewGuid().ToString();
        }

        var siteKeyOverride = NorsaviaUtil.GenerateShortName(apiKey);

        // For a key of 30 or more characters, the site key is the first 25 characters of its short
        // name.
        return siteKeyOverride.Substring(0, 25);
    }

    private static void ResetMailboxCreationAttemptsRetries(Guid transmissionConfigurationUid, IProductParameterRepository productParameterRepository, WorkflowLog workflowLog)
    {
        var localWorkflowLog = WorkflowLog.Create("ResetMailboxCreationAttemptsRetries", workflowLog);

        // The integer parameter for this configuration uid is set to zero.
        productParameterRepository.SetIntegerValue(transmissionConfigurationUid, 0);
    }

    #endregion
}
