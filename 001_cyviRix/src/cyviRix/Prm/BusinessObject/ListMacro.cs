/*
 * Maps a macro row through the EntityObject base, including two nested enums that are read and
 * written as typed values, and supplies a factory bound to an ObjectContext. MacroGroupUid is held
 * as a bare Guid, so reading a macro does not load its group.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMacro : EntityObject
    {
        /// <summary>
        /// A string only; this class does nothing with it beyond storing it.
        /// </summary>
        public string ActionAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public DataContexts DataContext { get { return GetValue<DataContexts>(); } set { SetValue(value); } }
        public DataSources DataSource { get { return GetValue<DataSources>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Goal { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsCreated { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsUserDefined { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MacroGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MacroUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool PatientRequired { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Text { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool VisitRequired { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Explicit numbers fix each member's value, so reordering or inserting members does not
        /// change what 0 or 1 means; for example, 1 is Visit here and Visits in DataSources.
        /// </summary>
        public enum DataContexts { Diagnosis = 0, Visit = 1 }
        public enum DataSources { Allergy = 0, Visits = 1 }
    }

    public class ListMacroFactory : ObjectFactory<ListMacro>
    {
        public ListMacroFactory(ObjectContext context) : base(context) { }
    }
}
