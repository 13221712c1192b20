using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Users.Settings
{
    public class CurrentUserSettingsDto
    {
        public class UserSettingsFndConfigurationDto
        {
        }

        public class UserSettingsFHIRClientAddInsDto
        {
        }

        public class UserSettingsDto
        {
        }

        public class UserSettingsDesktopAddInsDto
        {
        }

        public class UserSettingsClinicalNoteTypeDto
        {
        }

        public class SecurityItemsDto
        {
        }

        public class LicensesDto
        {
        }

        public class ARBatchDto
        {
        }

        public AMBIDetailLevelPreferences AMBIDetailLevelPreference { get; set; }
        public object ARBatch { get; set; }
        public Guid? ARBatchDto.DefaultVitalsSettingId { get; set; }
        public Guid? ARBatchDto.KdbConfigurationId { get; set; }
        public Guid? ARBatchDto.MedicationOverrideGeneralNoteTypeId { get; set; }
        public Guid? ARBatchDto.PharmacyGeneralNoteTypeId { get; set; }
        public Guid? ARBatchDto.PhoneMessageGeneralNoteTypeId { get; set; }
        public Guid? ARBatchDto.PortalMessageGeneralNoteTypeId { get; set; }
        public Guid? ARBatchDto.PrintSetId { get; set; }
        public Guid? ARBatchDto.RxRefillMessageGeneralNoteTypeId { get; set; }
        public Guid? ARBatchDto.TaskMessageGeneralNoteTypeId { get; set; }
        public bool AllowEPCSGoldLAC { get; set; }
        public bool AllowEPCSGoldPOB { get; set; }
        public bool AllowImperialUnitsInPrescription { get; set; }
        public AngularHomepageSettingsDto AngularHomepageSettings { get; set; }
        public List<AppService.Core.Models.Users.Settings.CurrentUserSettingsDto.UserSettingsClinicalNoteTypeDto> ClinicalNoteTypes { get; set; }
        public object CustomNotePrints { get; set; }
        public string DefaultVitalsSettingId { get; set; }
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
        public string KdbConfigurationId { get; set; }
        public object Licenses { get; set; }
        public string MedicationOverrideGeneralNoteTypeId { get; set; }
        public string NPI { get; set; }
        public string PharmacyGeneralNoteTypeId { get; set; }
        public string PhoneMessageGeneralNoteTypeId { get; set; }
        public string PortalMessageGeneralNoteTypeId { get; set; }
        public string PrintSetId { get; set; }
        public string RxRefillMessageGeneralNoteTypeId { get; set; }
        public object Security { get; set; }
        public CurrentUser.SendDocumentSentTypePreferences SendDocumentSendTypePreferences { get; set; }
        public int SuperbillStatusId { get; set; }
        public string TaskMessageGeneralNoteTypeId { get; set; }
        public string UserSettingId { get; set; }
        public bool WarnWhenEditingCompleteNote { get; set; }
    }
}
