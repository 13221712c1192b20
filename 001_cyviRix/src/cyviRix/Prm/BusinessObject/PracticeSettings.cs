/*
 * Maps the practice settings row and gives one shared way to fetch it. GetPracticeSettings asks
 * PracticeSettingsFactory for all rows of a context, keeps the first, and caches it per
 * ObjectContext in a weak table so later calls skip the query. Scalar settings map straight to
 * columns. Addresses, the main phone, patient emails and message routing are stored as text and
 * turned into objects by their own Of, XmlOf or FromXml helpers on each get and set.
 */
using System;
using System.Runtime.CompilerServices;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The practice's one settings row: name, addresses, main phone, time zone, message routing and
    /// the switches of prescribing, statements and code validation.
    /// </summary>
    public class PracticeSettings : EntityObject
    {
        /// <summary>
        /// Keyed weakly by context: an entry does not keep its ObjectContext alive and disappears
        /// with it. Each context therefore sees only the row read through it, and rows never cross
        /// contexts.
        /// </summary>
        private static readonly ConditionalWeakTable<ObjectContext, PracticeSettings> cache = new ConditionalWeakTable<ObjectContext, PracticeSettings>();
        /// <summary>
        /// Read-only here: the emails are built from the stored text, and this property offers no
        /// way to write them back.
        /// </summary>
        public PatientInternetEmails PatientEmails { get { return PatientInternetEmails.Of(this, GetValue<string>()); } }
        public bool RequireDiagnosisBeforeOrdersCanBeSent { get { return GetValue<bool>(); } set { SetValue(value); } }

        public Guid PracticeSettingsUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public int InTimeZoneAdj { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool ObserveDaylightSavings { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid DefaultSystemARBatchOwnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid StatementModelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable, so a missing value is kept apart from false.
        /// </summary>
        public bool? StatementsByFinancialCenterNull { get { return GetValue<bool?>(); } set { SetValue(value); } }
        public bool PrintSampleRx { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool FaxControlledSubstances { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string DrugScreeningCriteria { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool DisplaySBStartStopTimes { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool DisplayHistVaccOldestToRecent { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool CodeValidationAtSuperbillEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string CodeValidationMinimumErrorReport { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CodeValidationErrorStopLevel { get { return GetValue<string>(); } set { SetValue(value); } }
        public int TriggerReplicationSeconds { get { return GetValue<int>(); } set { SetValue(value); } }
        public int ReplicationAttachmentSizeKB { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid RouteSurveyMessageToUserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RouteClaimErorrMessageToUserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PatientPortalMessageRouting { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>The XML column of message routing, read as its routing entries; null when the column is empty.</summary>
        public PatientMessagesToUserGroup RoutePatientMessages { get { return PatientMessagesToUserGroup.FromXml(GetValue<string>()); } set { SetValue(value?.ToString()); } }

        /// <summary>
        /// Each of these three values is kept as text in its own column. Of rebuilds it on every
        /// read, and XmlOf makes the text on write.
        /// </summary>
        public Address MainAddress { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public Address BillingAddress { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public Phone MainPhone { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }

        /// <summary>
        /// The practice settings row of this context. With <paramref name="useCache"/> the row already read
        /// for this context is returned; otherwise it is read again from the factory (and kept for the next call).
        /// </summary>
        public static PracticeSettings GetPracticeSettings(ObjectContext objectContext, bool useCache = true)
        {
            PracticeSettings settings;
            // TryGetValue only finds an entry when a non-null row was stored earlier, so a context
            // whose table was empty is queried again on every call.
            if (useCache && cache.TryGetValue(objectContext, out settings))
            {
                return settings;
            }
            // A fresh factory on the same context. FindAllObjects returns every row, and only the
            // first one returned is kept.
            IEntityObjectList<PracticeSettings> all = new PracticeSettingsFactory(objectContext).FindAllObjects();
            // An empty table gives null, which callers must handle.
            settings = all.Count > 0 ? all[0] : null;
            // ConditionalWeakTable.Add throws when the key already has an entry, so the old entry
            // is removed first. Removing it also drops a stale row when the table is now empty or
            // useCache was false.
            cache.Remove(objectContext);
            if (settings != null)
            {
                cache.Add(objectContext, settings);
            }
            return settings;
        }

        /// <summary>Column names of the table.</summary>
        public static class DatabaseMetaData
        {
            /// <summary>
            /// Table and key column names as constants, for code that has to name them as strings.
            /// </summary>
            public const string DbTableName = "PracticeSettings";
            public const string PracticeSettingsUid = "PracticeSettingsUid";
        }
    }

    public class PracticeSettingsFactory : ObjectFactory<PracticeSettings>
    {
        public PracticeSettingsFactory(ObjectContext context) : base(context) { }
    }
}
