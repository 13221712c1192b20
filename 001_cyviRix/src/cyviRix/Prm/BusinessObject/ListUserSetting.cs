/*
 * Holds one user's settings as a single row: display colors, editor and window options, status
 * strings, print and add-in keys, and several lists of Guids. Plain values pass straight through
 * the entity base. The UidList properties are stored as strings, rebuilt on every read by
 * UidList.Of and written back as the string from UidList.XmlOf. The HM rule is the only linked
 * object and the only nullable key, and a factory builds settings in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListUserSetting : EntityObject
    {
        public Guid ListUserSettingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// An ordinary settable field; nothing in this class updates it when other settings change.
        /// </summary>
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool AllowCPO { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AutoCapitalization { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AutoComplete { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Many options here, such as BackgroundSave, MaximizeForms and TryDelete, are strings
        /// rather than bools, so interpreting their text is left to the code that reads them.
        /// </summary>
        public string BackgroundSave { get { return GetValue<string>(); } set { SetValue(value); } }
        public string BorderColor { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CacheServerStatus { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid CheckoutPlanTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ClinicCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Each read builds a new UidList from the stored string through UidList.Of, which is also
        /// given this entity; assigning a list stores UidList.XmlOf of it.
        /// </summary>
        public UidList ClinicalNoteTypes { get { return UidList.Of(this, GetValue<string>()); } set { SetValue(UidList.XmlOf(value)); } }
        public UidList DesktopAddIns { get { return UidList.Of(this, GetValue<string>()); } set { SetValue(UidList.XmlOf(value)); } }
        public string DisplayPrinterDialog { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DockingStyle { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored and rebuilt the same way as ClinicalNoteTypes, and so are
        /// PatientDemographicsPrint and RxConsentMedication below.
        /// </summary>
        public UidList FHIRClientAddIns { get { return UidList.Of(this, GetValue<string>()); } set { SetValue(UidList.XmlOf(value)); } }
        public Guid FormattingTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool HomepageDisplayAgeYearsMonths { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IncludeEMInMFU { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string InkInput { get { return GetValue<string>(); } set { SetValue(value); } }
        public string JobEngineStatus { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid KdbConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MasterServerStatus { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MaximizeForms { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MinWidth { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MultiWindow { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NoteSingleColumn { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid OPSPrintButtonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string OtherSettings { get { return GetValue<string>(); } set { SetValue(value); } }
        public UidList PatientDemographicsPrint { get { return UidList.Of(this, GetValue<string>()); } set { SetValue(UidList.XmlOf(value)); } }
        public string PatientInputColor { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The rule is looked up by the name "HMRuleUid", which must keep matching the nullable
        /// property below.
        /// </summary>
        public ListHMRule HMRule { get { return GetRelatedObject<ListHMRule>("HMRuleUid"); } set { SetRelatedObject("HMRuleUid", value); } }
        /// <summary>
        /// The only nullable Guid in this class, so it alone can report no rule as null; the other
        /// Guid keys cannot hold null.
        /// </summary>
        public Guid? HMRuleUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public string ProcessHMRulesOnNoteSave { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RPNPrintButtonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string RequiredColor { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RxConsentAttachmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RxConsentFormattingTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public UidList RxConsentMedication { get { return UidList.Of(this, GetValue<string>()); } set { SetValue(UidList.XmlOf(value)); } }
        public string SelectionColor { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ShowRVUSearchingCPTUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string TryDelete { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// UseNewOPS and UseNewOPSRPN are stored as separate flags, so one can be on while the
        /// other is off.
        /// </summary>
        public bool UseNewOPS { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool UseNewOPSRPN { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid VisitSaveAddInUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string VoiceRecording { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WarnOnCancelNote { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListUserSettingFactory : ObjectFactory<ListUserSetting>
    {
        public ListUserSettingFactory(ObjectContext context) : base(context) { }
    }
}
