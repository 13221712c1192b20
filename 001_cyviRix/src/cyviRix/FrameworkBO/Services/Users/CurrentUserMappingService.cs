/*
 * Builds the settings snapshot for the signed-in user that a client receives. GetUserSettings is
 * the entry point: it reads typed settings, licenses and XML-backed item lists from the user
 * object, then adds database lookups made through the supplied ObjectContext. Those lookups cover
 * add-in configuration, cache status, provider NPI, provider and e-prescribing records, and stored
 * digital-signature XML. Permission flags come from the injected security service. The public
 * helpers can also be called on their own; each one takes the context or user it needs rather than
 * holding state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using AppService.Core.Models.AddIn;
using AppService.Core.Models.Settings;
using AppService.Core.Models.Users;
using static AppService.Core.Models.Users.CurrentUser;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Security;
using AppService.Core.Security.Authorization.Group;
using AppService.Frameworks.Core.Extensions;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using Neo.Core;
using Neo.Database;
using Neo.Framework;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Services.Users
{
    public class CurrentUserMappingService : ICurrentUserMappingService
    {
        /// <summary>
        /// Used only to fill in the patient and visit context of FHIR client add-ins once they have
        /// been read from the user's settings.
        /// </summary>
        private readonly IAddInFHIRClientService _addInFHIRClientService;
        /// <summary>
        /// Supplies the permission checks behind the Security block of the settings DTO.
        /// </summary>
        private readonly ICurrentUserSecurityService _currentUserSecurityService;

        public CurrentUserMappingService(IAddInFHIRClientService addInFHIRClientService,
            ICurrentUserSecurityService currentUserSecurityService)
        {
            _addInFHIRClientService = addInFHIRClientService;
            _currentUserSecurityService = currentUserSecurityService;
        }

        /// <summary>
        /// The result is a deferred LINQ query, so each enumeration reads
        /// user.GetClinicalNoteTypes() again; GetUserSettings calls ToList to take a single
        /// snapshot. Note types whose Uid is Guid.Empty are dropped.
        /// </summary>
        public IEnumerable<CurrentUserSettingsDto.UserSettingsClinicalNoteTypeDto> GetClinicalNoteTypes(ICurrentUserBase user)
        {
            IEnumerable<CurrentUserSettingsDto.UserSettingsClinicalNoteTypeDto> clinicalNoteTypeDtos = user.GetClinicalNoteTypes().Where(x => x.Uid != Guid.Empty)
                .Select(x => new CurrentUserSettingsDto.UserSettingsClinicalNoteTypeDto
                {
                    Id = x.Uid,
                    Name = x.Name,
                    DisplayOrder = x.DisplayOrder,
                    IncludeInCreate = x.IncludeInCreate,
                });

            return clinicalNoteTypeDtos;
        }

        /// <summary>
        /// Reads Patient entries under the customnoteprints item path. An entry with no Uid
        /// attribute gets the Guid.Empty default, so it fails the filter and is skipped, just as an
        /// entry with an empty Uid is.
        /// </summary>
        private UserSettingsCustomNotePrintsDto GetCustomNotePrints(ICurrentUserBase user)
        {
            UserSettingsCustomNotePrintsDto dtoCustomNotePrints = new UserSettingsCustomNotePrintsDto
            {
                Patients = user.GetItems("customnoteprints/Patient").Where(x => x.GetAttributeValue("Uid", Guid.Empty) != Guid.Empty).Select(x => new UserSettingsCustomNotePrintsDto.CustomNotePrintPatientDto
                {
                    Id = x.GetAttributeValue<Guid>("Uid"),
                    Name = x.GetAttributeValue<string>("Name"),
                    DisplayOrder = x.GetAttributeValue<int>("DisplayOrder"),
                }).ToList()
            };

            return dtoCustomNotePrints;
        }

        private List<CurrentUserSettingsDto.UserSettingsDesktopAddInsDto> GetDesktopAddIns(ICurrentUserBase user)
        {
            // Entries with a missing or empty Uid are filtered out before mapping, so every DTO in
            // the returned list has a non-empty Id.
            List<CurrentUserSettingsDto.UserSettingsDesktopAddInsDto> dtoAddIns = user.GetItems("desktopaddins").Where(x => x.GetAttributeValue("Uid", Guid.Empty) != Guid.Empty).Select(x => new CurrentUserSettingsDto.UserSettingsDesktopAddInsDto
                {
                    Id = x.GetAttributeValue<Guid>("Uid"),
                    Name = x.GetAttributeValue<string>("Name"),
                    DisplayOrder = x.GetAttributeValue<int>("DisplayOrder"),
                }).ToList();

            return dtoAddIns;
        }

        private List<CurrentUserSettingsDto.UserSettingsFHIRClientAddInsDto> GetFHIRClientAddIns(ObjectContext oc, ICurrentUserBase user)
        {
            // The ids read here are the keys that ExpandFHIRClientAddin later matches against
            // stored configurations.
            List<CurrentUserSettingsDto.UserSettingsFHIRClientAddInsDto> dtoFHIRClientAddInsDtos = user.GetItems("fhirclientaddins").Where(x => x.GetAttributeValue("Uid", Guid.Empty) != Guid.Empty).Select(x => new CurrentUserSettingsDto.UserSettingsFHIRClientAddInsDto
            {
                Id = x.GetAttributeValue<Guid>("Uid"),
                Name = x.GetAttributeValue<string>("Name"),
                DisplayOrder = x.GetAttributeValue<int>("DisplayOrder"),
            }).ToList();

            // Fills PatientContext and VisitContext on the DTOs already in this list.
            ExpandFHIRClientAddin(oc, ref dtoFHIRClientAddInsDtos);

            return dtoFHIRClientAddInsDtos;
        }

        /// <summary>
        /// Makes one batched lookup for all add-in ids, then pairs each DTO with the first
        /// configuration whose UId matches. For example, with DTOs A and B and a stored
        /// configuration only for A, A gets its contexts copied and B keeps its default values. A
        /// null list leaves everything unchanged.
        /// </summary>
        private void ExpandFHIRClientAddin(ObjectContext context, ref List<CurrentUserSettingsDto.UserSettingsFHIRClientAddInsDto> fhirClientDtos)
        {
            if (fhirClientDtos != null)
            {
                Guid[] uIdFHIRClients = fhirClientDtos.Select(c => c.Id).ToArray();
                IEnumerable<FHIRClientConfiguration> addInFHIRClientConfigurations = _addInFHIRClientService.SelectFHIRClientConfigurations(context, uIdFHIRClients);

                foreach (CurrentUserSettingsDto.UserSettingsFHIRClientAddInsDto fhirClientDto in fhirClientDtos)
                {
                    // When several configurations share a UId, only the first one returned is
                    // used.
                    FHIRClientConfiguration addInFHIRClientConfiguration = addInFHIRClientConfigurations.Where(a => a.UId == fhirClientDto.Id).FirstOrDefault();
                    if (addInFHIRClientConfiguration != null)
                    {
                        fhirClientDto.PatientContext = addInFHIRClientConfiguration.PatientContext;
                        fhirClientDto.VisitContext = addInFHIRClientConfiguration.VisitContext;
                    }
                }
            }
        }
        private List<CurrentUserSettingsDto.UserSettingsFndConfigurationDto> GetFndConfigurations(ICurrentUserBase user)
        {
            List<CurrentUserSettingsDto.UserSettingsFndConfigurationDto> dtoFndConfigurations = user.GetItems("fndconfigurations").Where(x => x.GetAttributeValue("Uid", Guid.Empty) != Guid.Empty).Select(x => new CurrentUserSettingsDto.UserSettingsFndConfigurationDto
            {
                Id = x.GetAttributeValue<Guid>("Uid"),
                Name = x.GetAttributeValue<string>("Name"),
                DisplayOrder = x.GetAttributeValue<int>("DisplayOrder"),
            }).ToList();

            return dtoFndConfigurations;
        }

        /// <summary>
        /// Runs the Replication_IsCacheClient stored procedure with a 1800-second (30-minute)
        /// command timeout and casts the scalar it returns to bool.
        /// </summary>
        public bool GetIsCacheClient(ObjectContext oc)
        {
            DbObjectContextCommand cmdIsCacheClient = new DbObjectContextCommand("Replication_IsCacheClient");
            cmdIsCacheClient.CommandType = System.Data.CommandType.StoredProcedure;
            cmdIsCacheClient.CommandTimeout = 1800;

            object o = oc.ExecuteScalar(cmdIsCacheClient);

            return (bool)o;
        }

        /// <summary>
        /// Looks up the first claim format value whose type is the NPI type and whose provider is
        /// the given user.
        /// </summary>
        public string GetProviderNPI(ObjectContext oc, Guid userId)
        {
            ClaimFormatValueFactory claimFormatValueFactory = new ClaimFormatValueFactory(oc);
            Guid claimFormatValueTypeUid = SystemGuid.NPIClaimFormatValueTypeUid;

            object result = claimFormatValueFactory.FindFirst("ClaimFormatValueTypeUid = {0} and ProviderUid = {1}", claimFormatValueTypeUid, userId);
            string npi = (result != null) ? ((ClaimFormatValue)result).Value : null;
            // When no record exists, or its Value is null, callers get an empty string, so NPI in
            // the DTO is never null.
            if (npi == null) npi = "";

            return npi;
        }

        /// <summary>
        /// A user counts as a cache user when at least one cache-machine relation row references
        /// their UserPRM uid.
        /// </summary>
        public bool GetIsCacheUser(ObjectContext oc, Guid userUid)
        {
            IEntityObjectList<RelCacheMachineUserPRM> relCacheMachineUserPRMs = new RelCacheMachineUserPRMFactory(oc).Find("UserPRMUid = {0}", userUid);
            return relCacheMachineUserPRMs.Count > 0;
        }

        /// <summary>
        /// Work is done in three phases. First, settings held on the user object are read. Second,
        /// the list helpers and database lookups run through oc. Third, the DTO is built, and the
        /// provider, EPCS and security fields are set on it afterwards.
        /// </summary>
        public CurrentUserSettingsDto GetUserSettings(ObjectContext oc, ICurrentUserBase user)
        {
            // A note-type setting that is missing comes back as Guid.Empty. That value is then
            // passed through AsNullable when the DTO is built.
            Guid phoneMessageUid = user.GetSetting<Guid>(SettingType.GeneralNoteType, Message.GetGeneralNoteTypeName("Phone"), Guid.Empty);
            Guid taskMessageUid = user.GetSetting<Guid>(SettingType.GeneralNoteType, Message.GetGeneralNoteTypeName("Task"), Guid.Empty);
            Guid defaultVitalsSettingMessageUid = user.GetSetting<Guid>("vitaldefaults", "ObservationDefaultSettingUid", Guid.Empty);
            Guid portalMessageGeneralNoteTypeUid = user.GetSetting<Guid>(SettingType.GeneralNoteType, "Patient Input", Guid.Empty);
            Guid medicationOverrideMessageGeneralNoteTypeUid = user.GetSetting<Guid>(SettingType.GeneralNoteType, "Medication_Override", Guid.Empty);
            bool isIcd10User = user.GetOtherSettings<bool>("ICD10User");
            Guid rxRefillMessageGeneralNoteTypeUid = user.GetSetting<Guid>(SettingType.GeneralNoteType, "Rx Refill", Guid.Empty);
            Guid pharmacyGeneralNoteTypeUid = user.GetSetting<Guid>(SettingType.GeneralNoteType, "SigInternal", Guid.Empty);
            bool warnWhenEditingCompleteNote = user.GetPracticeSetting<bool>("WarnWhenEditingCompleteNote");
            bool displaySBStartStopTimes = user.GetPracticeSetting<bool>("DisplaySBStartStopTimes");
            Guid? kdbConfigurationId = user.KdbConfigurationUid;
            var isFdbDosingLicensed = user.HasLicense("DRGINT2");
            var isImoDiagnosisLicensed = user.HasLicense("CODES");
            var isImoIplLicensed = user.HasLicense("540076");
            var copyProcedureNotes = user.GetOtherSettings<bool>("CopyProcedureNotes");
            var dtoLicenses = new CurrentUserSettingsDto.LicensesDto
            {
                HasFdbDosing = isFdbDosingLicensed,
                HasImoDiagnosis = isImoDiagnosisLicensed,
                HasImoIpl = isImoIplLicensed,
            };

            var allowImperialUnitsInPrescription = user.GetOtherSettings<bool>(OtherSettings.AllowImperialUnitsInPrescription);
            // The homepage favorites are stored as a JSON string. They are deserialized only when
            // the setting exists; otherwise Favorites is null. Malformed JSON would make
            // JsonConvert throw and stop the whole method.
            var angularHomepageSettingsJson = user.GetSetting<string>(SettingType.Favorites, "Favorites");
            var angularHomepageFavorites = (angularHomepageSettingsJson != null) ? JsonConvert.DeserializeObject<AngularHomepageFavoritesDto>(angularHomepageSettingsJson, DefaultJsonSerializerSettings.Create()) : null;
            var angularHomepageSettings = new AngularHomepageSettingsDto
            {
                Favorites = angularHomepageFavorites,
            };

            Guid arBatchId = user.ARBatchUid;
            Boolean arBatchRequired = user.ARBatchRequired;
            String arBatchName = user.ARBatchName;

            var dtoArBatch = new CurrentUserSettingsDto.ARBatchDto
            {
                ARBatchId = arBatchId,
                ARBatchRequired = arBatchRequired,
                ARBatchName = arBatchName
            };

            Guid printSetId = user.PrintSetUid;
            
            // When the preference is not set, ImagingApp is used; when AMBIDetailLevelPreference
            // is not set, SigningForm is used.
            SendDocumentSentTypePreferences sendDocumentSendTypePreferences = user.GetOtherSettings<SendDocumentSentTypePreferences>("SendDocumentSendTypePreference", SendDocumentSentTypePreferences.ImagingApp);
            AMBIDetailLevelPreferences aMBIDetailLevelPreferences = user.GetOtherSettings<AMBIDetailLevelPreferences>("AMBIDetailLevelPreference", AMBIDetailLevelPreferences.SigningForm);

            var dtoClinicalNoteTypes = GetClinicalNoteTypes(user).ToList();
            var dtoFndConfigurations = GetFndConfigurations(user);
            var dtoDesktopAddIns = GetDesktopAddIns(user);
            // Unlike the other list helpers, this one also queries the database through oc to
            // enrich each add-in.
            var dtoFHIRClientAddIns = GetFHIRClientAddIns(oc, user);
            var dtoCustomNotePrints = GetCustomNotePrints(user);
            var isCacheClient = GetIsCacheClient(oc);
            var isCacheUser = GetIsCacheUser(oc, user.CurrentUserUid);
            var isProvider = user.IsProvider;
            var providerNPI = GetProviderNPI(oc, user.CurrentUserUid);
            var userSettingId = user.UserSettingUid;

            var settingsDto = new CurrentUserSettingsDto
            {
                PhoneMessageGeneralNoteTypeId = phoneMessageUid.AsNullable(),
                TaskMessageGeneralNoteTypeId = taskMessageUid.AsNullable(),
                PortalMessageGeneralNoteTypeId = portalMessageGeneralNoteTypeUid.AsNullable(),
                DefaultVitalsSettingId = defaultVitalsSettingMessageUid.AsNullable(),
                MedicationOverrideGeneralNoteTypeId = medicationOverrideMessageGeneralNoteTypeUid.AsNullable(),
                IsIcd10User = isIcd10User,
                Licenses = dtoLicenses,
                RxRefillMessageGeneralNoteTypeId = rxRefillMessageGeneralNoteTypeUid.AsNullable(),
                PharmacyGeneralNoteTypeId = pharmacyGeneralNoteTypeUid.AsNullable(),
                WarnWhenEditingCompleteNote = warnWhenEditingCompleteNote,
                DisplaySBStartStopTimes = displaySBStartStopTimes,
                KdbConfigurationId = kdbConfigurationId,
                IsCopyProcedureNotes = copyProcedureNotes,
                AllowImperialUnitsInPrescription = allowImperialUnitsInPrescription,
                SendDocumentSendTypePreferences = sendDocumentSendTypePreferences,
                AngularHomepageSettings = angularHomepageSettings,
                ARBatch = dtoArBatch,
                PrintSetId = printSetId.AsNullable(),
                ClinicalNoteTypes = dtoClinicalNoteTypes,
                FndConfigurations = dtoFndConfigurations,
                DesktopAddIns = dtoDesktopAddIns,
                FHIRClientAddIns = dtoFHIRClientAddIns,
                IsProvider = isProvider,
                NPI = providerNPI,
                CustomNotePrints = dtoCustomNotePrints,
                IsCacheClient = isCacheClient,
                IsCacheUser = isCacheUser,
                UserSettingId = userSettingId.AsNullable(),
                AMBIDetailLevelPreference = aMBIDetailLevelPreferences
            };

            // When the user has no Provider record, both IsErxEnabled and SuperbillStatusId fall
            // back to false and 0.
            var provider = new ProviderFactory(oc).FindObject(user.CurrentUserUid);
            settingsDto.IsErxEnabled = provider?.IsePrescribingEnabled ?? false;
            settingsDto.SuperbillStatusId = (int)(provider?.SuperbillStatusID ?? 0);

            var userPRM = new UserPRMFactory(oc).FindObject(user.CurrentUserUid);
            // EPCS Gold is on only if the organization parameter is non-empty and the integration
            // partner record exists and is not inactive. If that record is missing, ?.Inactive
            // yields null, and null == false is false, so EPCSGOLD is false.
            var EPCSGOLD = !string.IsNullOrEmpty(EPCSGold_GetOrganization(oc)) && new ListIntegrationPartnerFactory(oc).FindObject(SystemGuid.ListIntegrationPartnerSurescriptseRxServiceUid)?.Inactive == false;
            // LAC is allowed for a clinical administrator when IsFirstOrLastEPCSGold holds, or for
            // a user with a Provider record whose signature XML shows an enrolled prescriber with
            // an active DEA.
            settingsDto.AllowEPCSGoldLAC = EPCSGOLD && ((IsClinicalAdministrator(userPRM) && IsFirstOrLastEPCSGold(oc)) || (provider != null && IsProviderEPCSGold(userPRM)));
            // POB requires a Provider record and a signature XML with any ID-proofed status. It
            // does not depend on clinical administrator membership.
            settingsDto.AllowEPCSGoldPOB = EPCSGOLD && provider != null && IsProviderIDProofed(userPRM);

            var newHomepageAllowed = _currentUserSecurityService.IsNewAllowed(Permission.CONFIG_HOME);
            var newFindControlAllowed = _currentUserSecurityService.IsNewAllowed(SystemGuid.HomepageConfigurationFindControl);
            var modifyFindControlAllowed = _currentUserSecurityService.IsModifyAllowed(SystemGuid.HomepageConfigurationFindControl);
            var modifyListFindTableUser = _currentUserSecurityService.IsModifyAllowed(SystemGuid.ListFindTable_UserSetting);
            // IsNewPatientAllowed needs both the create-patient permission and new rights on the
            // home configuration. IsConfigureHomeAllowed needs both modify and new rights on the
            // find control.
            settingsDto.Security = new CurrentUserSettingsDto.SecurityItemsDto
            {
                IsQuickSearchAllowed = _currentUserSecurityService.IsAllowed(Permission.PATIENT_SEARCH_VIEW),
                IsNewPatientAllowed = _currentUserSecurityService.IsAllowed(Permission.PATIENT_NEWPATIENT_CREATE) && newHomepageAllowed,
                IsConfigureHomeAllowed = modifyFindControlAllowed && newFindControlAllowed,
                IsDemographicsAllowed = _currentUserSecurityService.IsAllowed(Permission.PATIENT_NEWPATIENT_CREATE),
                IsModifyCurrentSettingsAllowed = modifyListFindTableUser
            };

            return settingsDto;
        }

        /// <summary>
        /// Returns the StringValue of one fixed product parameter, or null when that record is not
        /// found. GetUserSettings treats null and empty the same, as "EPCS Gold not configured".
        /// </summary>
        public string EPCSGold_GetOrganization(ObjectContext oc)
        {
            ListProductParameter factory = new ListProductParameterFactory(oc).FindObject(Guid.Parse("3E15CBA0-DA47-46F2-A8C7-3E2DF1F715C4"));
            return factory == null ? null : factory.StringValue;
        }

        /// <summary>
        /// A null user is never an administrator. Membership is checked with the user's PersonUid,
        /// not the UserPRM uid.
        /// </summary>
        public bool IsClinicalAdministrator(UserPRM user)
        {
            if (user == null) { return false; }

            ListUserGroup clinicalAdministratorsList = new ListUserGroupFactory(user.Context).FindObject(SystemGuid.USERGROUP_CLINICALADMINISTRATORS);
            return clinicalAdministratorsList.HasUserInGroup(user.PersonUid);
        }

        /// <summary>
        /// Returns true for any non-null context, so in GetUserSettings the administrator branch of
        /// AllowEPCSGoldLAC depends only on group membership.
        /// </summary>
        public bool IsFirstOrLastEPCSGold(ObjectContext oc)
        {
            if (oc == null) { return false; }

            return true;
        }

        /// <summary>
        /// Reads the ProviderEPCS record keyed by the user's PersonUid. A missing record or empty
        /// signature XML gives false.
        /// </summary>
        public bool IsProviderEPCSGold(UserPRM user)
        {
            if (user == null) { return false; }

            ProviderEPCS providerEPCS = new ProviderEPCSFactory(user.Context).FindObject(user.PersonUid);
            if (providerEPCS == null) { return false; }
            if (string.IsNullOrEmpty(providerEPCS.DigitalSignatureXML)) { return false; }

            // The XPath matches when any child of NPIList has a PrescriberStatus equal to ENROLLED
            // and, under the same parent, a DEA equal to ACTIVE. For example, an entry holding
            // ENROLLED with DEA INACTIVE does not match, but another entry holding ENROLLED with
            // DEA ACTIVE does. XDocument.Parse throws on malformed XML.
            var x = XDocument.Parse(providerEPCS.DigitalSignatureXML).XPathSelectElement("/EnableEPCSSignature/EPCSGold/NPIList/*/PrescriberStatus[.='ENROLLED']/../DEA[.='ACTIVE']");
            if (x != null) { return true; }

            return false;
        }

        /// <summary>
        /// Follows the same lookup and empty checks as IsProviderEPCSGold, but tests only the
        /// prescriber status.
        /// </summary>
        public bool IsProviderIDProofed(UserPRM user)
        {
            if (user == null) { return false; }

            ProviderEPCS providerEPCS = new ProviderEPCSFactory(user.Context).FindObject(user.PersonUid);
            if (providerEPCS == null) { return false; }
            if (string.IsNullOrEmpty(providerEPCS.DigitalSignatureXML)) { return false; }

            // The XPath matches when any NPI entry has one of IDPVERIFIED, TOKENBOUND, ENROLLED or
            // DISABLED as its status. DEA is not checked here.
            var x = XDocument.Parse(providerEPCS.DigitalSignatureXML).XPathSelectElement("/EnableEPCSSignature/EPCSGold/NPIList/*/PrescriberStatus[.='IDPVERIFIED' or .='TOKENBOUND' or .='ENROLLED' or .='DISABLED']");
            if (x != null) { return true; }
            
            return false;
        }
    }
}
