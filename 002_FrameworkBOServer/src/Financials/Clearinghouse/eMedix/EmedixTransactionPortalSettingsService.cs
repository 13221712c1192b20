/*
 * Works out eMedix transaction portal connection settings and submission mode, and formats
 * category and response code text for display. Claim settings come from a claim clearinghouse's
 * plug-in settings, and statement settings come from an HL7 partner's web service fields. The
 * connection mode's type chooses which of the two is read. Each database read opens and disposes
 * its own object context, so building one claim settings object makes several separate lookups.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Plugins;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using AppService.Core.Models.Financials.Clearinghouse;
using AppService.Core.Models.Financials.Clearinghouse.eMedix;
using AppService.Core.Models.Financials.Hl7Partner;
using FrameworkBO.Server.Interfaces.Practice;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    public class EmedixTransactionPortalSettingsService : IEmedixTransactionPortalSettingsService
    {
        /// <summary>
        /// Collaborators supplied through the constructor; each lookup below passes its own object
        /// context into them.
        /// </summary>
        private IAppServerDbContext _appServerDbContext;
        private IClaimClearingHouseService _claimClearingHouseService;
        private IHl7PartnerService _hl7PartnerService;
        
        private IClaimFormatValueService _claimFormatValuService;
        private IPracticeSettingsService _practiceSettingsService;
        private IPlugInSettingsService _plugInSettingsService;

        private ICategoryCodeService _categoryCodeService;
        private IResponseCodeService _responseCodeService;

        public EmedixTransactionPortalSettingsService(IAppServerDbContext appServerDbContext
            , IClaimClearingHouseService claimClearingHouseService
            , IHl7PartnerService hl7PartnerService
            , IClaimFormatValueService claimFormatValuService
            , IPracticeSettingsService practiceSettingsService
            , IPlugInSettingsService plugInSettingsService
            , ICategoryCodeService categoryCodeService
            , IResponseCodeService responseCodeService)
        
        {
            _appServerDbContext = appServerDbContext;
            _claimClearingHouseService = claimClearingHouseService;
            _hl7PartnerService = hl7PartnerService;
            
            _claimFormatValuService = claimFormatValuService;
            _practiceSettingsService = practiceSettingsService;
            _plugInSettingsService = plugInSettingsService;
            
            _categoryCodeService = categoryCodeService;
            _responseCodeService = responseCodeService;
        }
        
        public SubmissionModeEnum GetSubmissionMode(EmedixTransactionPortalConnectionMode connectionMode)
        {
            // Any type other than Claim or Statement is handled as a claim.
            switch (connectionMode.Type)
            {
                case EmedixTransactionPortalConnectionModeTypeEnum.Claim:
                    return GetClaimSubmissionMode(connectionMode.Uid);
                
                case EmedixTransactionPortalConnectionModeTypeEnum.Statement:
                    return GetStatementSubmissionMode(connectionMode.Uid);
                
                default:
                    return GetClaimSubmissionMode(connectionMode.Uid);
            }     
        }
        
        /// <summary>
        /// Inactive wins over everything else. Otherwise only an FTPSubmissionMode setting of
        /// exactly "P" means production, and any other value, including a missing setting, means
        /// claim test mode.
        /// </summary>
        private SubmissionModeEnum GetClaimSubmissionMode(Guid emedixClaimClearinghouseUid)
        {
            var emedixClaimClearingHouse = GetEmedixClaimClearingHouse(emedixClaimClearinghouseUid);
            if (emedixClaimClearingHouse.Inactive)
            {
                return SubmissionModeEnum.Inactive;
            }
            
            var ftpSubmissionMode = GetPlugInSettings(emedixClaimClearingHouse, "FTPSubmissionMode");
            if (ftpSubmissionMode == "P")
            {
                return SubmissionModeEnum.Production;
            }
            
            return SubmissionModeEnum.Claimtest;
        }
        
        /// <summary>
        /// Statements have no test mode here: an active HL7 partner is always in production.
        /// </summary>
        private SubmissionModeEnum GetStatementSubmissionMode(Guid hl7PartnerUid)
        {
            var emedixHL7Partner = GetHl7Partner(hl7PartnerUid);
            if (emedixHL7Partner.Inactive)
            {
                return SubmissionModeEnum.Inactive;
            }
            
            return SubmissionModeEnum.Production;
        }

        /// <summary>
        /// Joins the category code's description with the response code's description. With both
        /// amounts empty the text is "A : B" for descriptions A and B. If either amount is present
        /// it becomes " Charge: 100.00 : Payment: 80.00 A : B" for amounts 100.00 and 80.00, with a
        /// leading space and an empty slot for a missing amount. A response code that isn't found
        /// leaves its description blank.
        /// </summary>
        public string GetCategoryAndResponseCodeDetails(string totalClaimChargeAmount, string claimPaymentAmount,
            string categoryCodeExternalId, string responseCodeExternalId)
        {
            var description = GetCategoryCode(categoryCodeExternalId).Description;
            var categoryDescriptionResult = GetResponseCode(responseCodeExternalId)?.Description;
            
            if (string.IsNullOrEmpty(totalClaimChargeAmount) &&  string.IsNullOrEmpty(claimPaymentAmount))
            {
                return description + " : " + categoryDescriptionResult;
            }
            else
            {
                var resultLabel =
                    $"Charge: {totalClaimChargeAmount} : Payment: {claimPaymentAmount}";
                return $" {resultLabel} {description} : {categoryDescriptionResult}";
            }
        }

        /// <summary>
        /// Statement credentials come from the HL7 partner row: WSUsername, WSPassword, WSClientId
        /// as Dsn and WSAuthenticateURL as Https. SubmitterId is taken from the request, not from
        /// the database.
        /// </summary>
        public EmedixTransactionPortalSettings GetStatementSettings(Guid hl7PartnerUid, SendFileStatementRequest request)
        {

            if (request == null )
            {
                throw new Exception("GetStatementSettings - SendFileStatementRequest must not be null");
            }

            var emedixEmedixTransactionPortalSettings = new EmedixTransactionPortalSettings();
            using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixTransactionPortalSettingsService::GetStatementSettings"))
            {
                var emedixHL7Partner = new HL7PartnerFactory(objectContext)
                    .FindObject(hl7PartnerUid);

                // A missing partner is treated as a configuration error instead of returning empty
                // settings.
                if (emedixHL7Partner == null)
                {
                    throw new DeveloperException(
                        "There must be an HL7Partner entry for Emedix Electronic Statements.");
                }
                emedixEmedixTransactionPortalSettings.UserName = emedixHL7Partner.WSUsername;
                emedixEmedixTransactionPortalSettings.Password = emedixHL7Partner.WSPassword;
                emedixEmedixTransactionPortalSettings.Dsn = emedixHL7Partner.WSClientId;
                emedixEmedixTransactionPortalSettings.Https = emedixHL7Partner.WSAuthenticateURL;
                emedixEmedixTransactionPortalSettings.SubmitterId = request.SubmitterId;
            }
            
            return emedixEmedixTransactionPortalSettings;

        }

        
        /// <summary>
        /// An explicit overrideSubmissionMode skips the lookup of the configured mode. Only
        /// Production selects the production keys; Claimtest and Inactive both get the test keys,
        /// so an inactive clearinghouse still yields test settings here.
        /// </summary>
        public EmedixTransactionPortalSettings GetClaimSettings(Guid emedixClaimClearinghouseUid,
            SubmissionModeEnum? overrideSubmissionMode = null)
        {
            // Used only to route GetSubmissionMode to the claim branch, which fetches the
            // clearinghouse again on its own.
            var connectionMode = new EmedixTransactionPortalConnectionMode
            {
                Type = EmedixTransactionPortalConnectionModeTypeEnum.Claim,
                Uid = emedixClaimClearinghouseUid
            };

            var emedixClaimClearingHouse = GetEmedixClaimClearingHouse(emedixClaimClearinghouseUid);
            var submissionMode =
                overrideSubmissionMode.HasValue ? overrideSubmissionMode.Value : GetSubmissionMode(connectionMode);
            if ( submissionMode == SubmissionModeEnum.Production)
            {
                return GetProductionSettings(emedixClaimClearingHouse);
            }
            else
            {
                return GetTestSettings(emedixClaimClearingHouse);
            }
        }
        
        /// <summary>
        /// Both modes read the same PassPhrase setting as the submitter id; only the user name,
        /// password, server and HTTPS keys differ, by the Test prefix.
        /// </summary>
        private EmedixTransactionPortalSettings GetProductionSettings(ClaimClearingHouseDto emedixClaimClearingHouse)
        {
            return GetSettings(emedixClaimClearingHouse, "FTPUserName", "FTPPassword", "FTPServer", "FTPHTTPS", "PassPhrase");
        }

        private EmedixTransactionPortalSettings GetTestSettings(ClaimClearingHouseDto emedixClaimClearingHouse)
        {
            return GetSettings(emedixClaimClearingHouse, "TestFTPUserName", "TestFTPPassword", "TestFTPServer", "TestFTPHTTPS", "PassPhrase");
        }
        
        /// <summary>
        /// Each of the five values is a separate plug-in setting lookup with its own object
        /// context; a setting that isn't defined leaves its property null.
        /// </summary>
        private EmedixTransactionPortalSettings GetSettings(ClaimClearingHouseDto emedixClaimClearingHouse
            , string userNameName, string passwordName, string dsnName, string httpsName, string submitterIdName)
        {
            var userName = GetPlugInSettings(emedixClaimClearingHouse, userNameName);
            var password = GetPlugInSettings(emedixClaimClearingHouse, passwordName);
            var dsn = GetPlugInSettings(emedixClaimClearingHouse, dsnName);
            var https = GetPlugInSettings(emedixClaimClearingHouse, httpsName);
            var submitterId = GetPlugInSettings(emedixClaimClearingHouse, submitterIdName);
            
            var emedixTransactionPortalSettings = new EmedixTransactionPortalSettings
            {
                UserName = userName,
                Password = password,
                Dsn = dsn,
                Https = https,
                SubmitterId = submitterId
            };
            
            return emedixTransactionPortalSettings;
        }

        private ClaimClearingHouseDto GetEmedixClaimClearingHouse(Guid emedixClaimClearinghouseUid)
        {
            using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixTransactionPortalSettingsService.GetEmedixClaimClearingHouse"))
            {
                return _claimClearingHouseService.GetClaimClearingHouse(objectContext, emedixClaimClearinghouseUid);
            }
        }
        
        private Hl7PartnerDto GetHl7Partner(Guid hl7PartnerUid)
        {
            using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixTransactionPortalSettingsService.GetHl7Partner"))
            {
                return _hl7PartnerService.GetHl7Partner(objectContext, hl7PartnerUid);
            }
        }
        
        private CategoryCodeDto GetCategoryCode(string categoryCodeExternalId)
        {
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixTransactionPortalSettingsService.GetEmedixClaimClearingHouse"))
            {
                return _categoryCodeService.GetCategoryCode(objectContext, categoryCodeExternalId);
            }
        }
        
        private ResponseCodeDto GetResponseCode(string responseCodeExternalId)
        {
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixTransactionPortalSettingsService.GetEmedixClaimClearingHouse"))
            {
                return _responseCodeService.GetResponseCode(objectContext, responseCodeExternalId);
            }
        }

        /// <summary>
        /// Looks the setting up by clearinghouse uid and setting name, and returns null when no
        /// setting with that name exists.
        /// </summary>
        private string GetPlugInSettings(ClaimClearingHouseDto claimClearingHouseDto, string name)
        {
            string value = null;
            
            using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixTransactionPortalSettingsService.GetPlugInSettings"))
            {
                var plugInSettings = _plugInSettingsService.GetPlugInSettings(
                    objectContext,
                    claimClearingHouseDto.ClaimClearingHouseUid, 
                    name);
                
                if (plugInSettings != null)
                {
                    value = plugInSettings.Value;
                }
                
                return value;
            }
        }
    }
}
