/*
 * Abstract base for find control behaviors. It stores the settings of one find control: the add-in
 * and service it uses, which business objects it opens for searching and editing, and its
 * permissions (new, delete, import, export, maintenance). It also holds search rules such as
 * wildcards, minimum characters, required parameters and a row limit, plus security, licensing and
 * validation settings. Every property reads and writes through the inherited GetValue and
 * SetValue. The nested ColumnNames class gives string constants for the Id and Inactive columns.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Derives from ListFindBase rather than EntityObject. ListFindControlBehavior is the concrete
    /// type that its factory creates.
    /// </summary>
    public abstract class ListFindControlBehaviorBase : ListFindBase
    {
        public Guid AddInUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// AllowDelete is a typed enum value, unlike the other Allow settings, which are plain
        /// booleans.
        /// </summary>
        public AllowDeletes AllowDelete { get { return GetValue<AllowDeletes>(); } set { SetValue(value); } }
        public bool AllowExport { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AllowImport { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AllowMaintenance { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AllowNew { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// AllowedTokenType is stored as a raw int, so no enum checks its value here.
        /// </summary>
        public int AllowedTokenType { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// BeginningWildcard and EndingWildcard are separate flags, so a search can be configured
        /// for leading wildcards, trailing wildcards, both or neither.
        /// </summary>
        public bool BeginningWildcard { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string BusinessObject { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool BusinessObjectRequired { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// ColumnsConfig, FieldsSetting, SearchColumns, RequiredSearchParameters and
        /// ValidationConfig are free-text settings. The class does not parse them.
        /// </summary>
        public string ColumnsConfig { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EditBusinessObject { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool EndingWildcard { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// ExternalId and Id are two separate string columns. Id is also the column named by
        /// ColumnNames.Id below.
        /// </summary>
        public string ExternalId { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FieldsSetting { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FindControlBehaviorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FindTableUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool HasSecurity { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Id { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string LicenseCode { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// MaxRows and MinimumSearchCharacters are unchecked ints, so zero or negative values are
        /// stored as given.
        /// </summary>
        public int MaxRows { get { return GetValue<int>(); } set { SetValue(value); } }
        public int MinimumSearchCharacters { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Prepopulates Prepopulate { get { return GetValue<Prepopulates>(); } set { SetValue(value); } }
        public string RequiredSearchParameters { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SearchColumns { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SecurityGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ServiceAQN, like BusinessObject and EditBusinessObject, holds a type name as text.
        /// Nothing in this class resolves it.
        /// </summary>
        public string ServiceAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool ShowInListEditor { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// UserDefined is a short here, while some other list entities in this namespace store
        /// UserDefined as a bool or an int.
        /// </summary>
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
        public string ValidationConfig { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ValidationIndicator { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// These constants match the Id and Inactive property names, so code can refer to those
        /// columns by string. Update them if either property is renamed.
        /// </summary>
        public static class ColumnNames { public const string Id = "Id"; public const string Inactive = "Inactive"; }
    }
}
