/*
 * Find table definition, with its factory. It stores the table's business objects, its edit form
 * and find control class names, its column list, its permissions (new, delete, hide, import,
 * export, maintenance), its wildcard and row-limit search settings, and its security, load
 * priority and user-defined markers. Every property reads and writes through the inherited
 * GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Derives from ListFindBase. Many of its settings repeat those on ListFindControlBehaviorBase,
    /// but the two classes share no code beyond that base.
    /// </summary>
    public class ListFindTable : ListFindBase
    {
        public AllowDeletes AllowDelete { get { return GetValue<AllowDeletes>(); } set { SetValue(value); } }
        public bool AllowExport { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AllowHide { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AllowImport { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AllowMaintenance { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AllowNew { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool BeginningWildcard { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string BusinessObject { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool BusinessObjectRequired { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Columns { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// CustomDBAccessClassName, EditFormType and FindControlClass hold type names as plain
        /// text. Nothing here loads or checks them.
        /// </summary>
        public string CustomDBAccessClassName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EditBusinessObject { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EditFormType { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ExternalIdWildcard is a separate flag from BeginningWildcard, and only this class has
        /// it.
        /// </summary>
        public bool ExternalIdWildcard { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string FindControlClass { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FindTableUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool HasSecurity { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Id { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored next to UserDefined. The class itself does not read either value, so any limit on
        /// maintenance is applied by other code.
        /// </summary>
        public bool LimitMaintenanceOnNonUserDefined { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// LoadPriority and MaxRows are unchecked ints, so any value, including zero or a negative
        /// number, is stored as given.
        /// </summary>
        public int LoadPriority { get { return GetValue<int>(); } set { SetValue(value); } }
        public int MaxRows { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Prepopulates Prepopulate { get { return GetValue<Prepopulates>(); } set { SetValue(value); } }
        public Guid SecurityGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool ShowInListEditor { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool SizableFindDialog { get { return GetValue<bool>(); } set { SetValue(value); } }
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }

    public class ListFindTableFactory : ObjectFactory<ListFindTable>
    {
        public ListFindTableFactory(ObjectContext context) : base(context) { }
    }
}
