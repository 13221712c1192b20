/*
 * A snapshot of one user's settings: preference enums and flags, optional Guid references to note
 * types, a print set, vitals and KdbConfigurationId, lists of add-ins, note types and
 * configurations, and nested helper types. ARBatch, CustomNotePrints, Licenses and Security are
 * typed as object, even though ARBatchDto, LicensesDto and SecurityItemsDto are declared here.
 * Callers therefore need to cast or inspect those members to use them.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Users.Settings
{
    public class CurrentUserSettingsDto
    {
        /// <summary>
        /// A named configuration entry with a DisplayOrder sort key; uniqueness is not checked.
        /// </summary>
        public class UserSettingsFndConfigurationDto
        {
            public int DisplayOrder { get; set; }
            public Guid Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// An add-in entry with two independent context flags, PatientContext and VisitContext,
        /// which may both be true.
        /// </summary>
        public class UserSettingsFHIRClientAddInsDto
        {
            public int DisplayOrder { get; set; }
            public Guid Id { get; set; }
            public string Name { get; set; }
            public bool PatientContext { get; set; }
            public bool VisitContext { get; set; }
        }

        /// <summary>
        /// Wraps user settings in a value typed only as object.
        /// </summary>
        public class UserSettingsDto
        {
            public object UserSettings { get; set; }
        }

        public class UserSettingsDesktopAddInsDto
        {
            public int DisplayOrder { get; set; }
            public Guid Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// A note type entry with an IncludeInCreate flag alongside its order and name.
        /// </summary>
        public class UserSettingsClinicalNoteTypeDto
        {
            public int DisplayOrder { get; set; }
            public Guid Id { get; set; }
            public bool IncludeInCreate { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Five security switches, all false unless set.
        /// </summary>
        public class SecurityItemsDto
        {
            public bool IsConfigureHomeAllowed { get; set; }
            public bool IsDemographicsAllowed { get; set; }
            public bool IsModifyCurrentSettingsAllowed { get; set; }
            public bool IsNewPatientAllowed { get; set; }
            public bool IsQuickSearchAllowed { get; set; }
        }

        /// <summary>
        /// Three license flags, all false unless set.
        /// </summary>
        public class LicensesDto
        {
            public bool HasFdbDosing { get; set; }
            public bool HasImoDiagnosis { get; set; }
            public bool HasImoIpl { get; set; }
        }

        /// <summary>
        /// A batch id, name and required flag; the id is non-nullable and defaults to Guid.Empty.
        /// </summary>
        public class ARBatchDto
        {
            public Guid ARBatchId { get; set; }
            public string ARBatchName { get; set; }
            public bool ARBatchRequired { get; set; }
        }

        /// <summary>
        /// An unset value reads as Debtor, the enum's zero member.
        /// </summary>
        public AMBIDetailLevelPreferences AMBIDetailLevelPreference { get; set; }
        public object ARBatch { get; set; }
        public bool AllowEPCSGoldLAC { get; set; }
        public bool AllowEPCSGoldPOB { get; set; }
        public bool AllowImperialUnitsInPrescription { get; set; }
        public AngularHomepageSettingsDto AngularHomepageSettings { get; set; }
        /// <summary>
        /// Like the other lists here, this starts null, so check it before enumerating.
        /// </summary>
        public List<AppService.Core.Models.Users.Settings.CurrentUserSettingsDto.UserSettingsClinicalNoteTypeDto> ClinicalNoteTypes { get; set; }
        public object CustomNotePrints { get; set; }
        /// <summary>
        /// Nullable Guid; like the other ...Id references in this class, it is null when unset.
        /// </summary>
        public Guid? DefaultVitalsSettingId { get; set; }
        public List<AppService.Core.Models.Users.Settings.CurrentUserSettingsDto.UserSettingsDesktopAddInsDto> DesktopAddIns { get; set; }
        public bool DisplaySBStartStopTimes { get; set; }
        public List<AppService.Core.Models.Users.Settings.CurrentUserSettingsDto.UserSettingsFHIRClientAddInsDto> FHIRClientAddIns { get; set; }
        public List<AppService.Core.Models.Users.Settings.CurrentUserSettingsDto.UserSettingsFndConfigurationDto> FndConfigurations { get; set; }
        public bool IsCacheClient { get; set; }
        public bool IsCacheUser { get; set; }
        public bool IsCopyProcedureNotes { get; set; }
        public bool IsErxEnabled { get; set; }
        public bool IsIcd10User { get; set; }
        public bool IsProvider { get; set; }
        public Guid? KdbConfigurationId { get; set; }
        public object Licenses { get; set; }
        public Guid? MedicationOverrideGeneralNoteTypeId { get; set; }
        public string NPI { get; set; }
        public Guid? PharmacyGeneralNoteTypeId { get; set; }
        public Guid? PhoneMessageGeneralNoteTypeId { get; set; }
        public Guid? PortalMessageGeneralNoteTypeId { get; set; }
        public Guid? PrintSetId { get; set; }
        public Guid? RxRefillMessageGeneralNoteTypeId { get; set; }
        public object Security { get; set; }
        /// <summary>
        /// Reuses CurrentUser's nested enum; an unset value reads as None, its zero member.
        /// </summary>
        public CurrentUser.SendDocumentSentTypePreferences SendDocumentSendTypePreferences { get; set; }
        /// <summary>
        /// A plain int status id, which is 0 when unset.
        /// </summary>
        public int SuperbillStatusId { get; set; }
        public Guid? TaskMessageGeneralNoteTypeId { get; set; }
        public Guid? UserSettingId { get; set; }
        public bool WarnWhenEditingCompleteNote { get; set; }
    }
}
