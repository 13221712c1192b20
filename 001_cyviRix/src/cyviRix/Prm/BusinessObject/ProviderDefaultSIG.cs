/*
 * Maps a provider's default SIG row: name, notes, the linked medication SIG, an external ID, an
 * inactive switch, an optional configuration Uid, and who last changed it and when. Values go to
 * columns through GetValue and SetValue. IsCreated reads the state of the underlying data row, and
 * ProviderDefaultSIGFactory reads these rows from an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ProviderDefaultSIG : EntityObject
    {
        public Guid ProviderDefaultSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>True while the row is new and not yet saved.</summary>
        public bool IsCreated { get { return Row.RowState == System.Data.DataRowState.Added; } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable here, unlike the Guid in ProviderBase, so a missing configuration is stored as
        /// null rather than Guid.Empty.
        /// </summary>
        public Guid? KdbConfigurationUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ProviderDefaultSIGFactory : ObjectFactory<ProviderDefaultSIG>
    {
        public ProviderDefaultSIGFactory(ObjectContext context) : base(context) { }
    }
}
