/*
 * Declares a procedure modifier row, with each column read and written through the entity base's
 * GetValue and SetValue, and the factory that queries such rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListProcedureModifier : EntityObject
    {
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Modifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureModifierUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ShortDescription { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    /// <summary>
    /// Queries ListProcedureModifier rows in the context given to its constructor, through Find,
    /// FindFirst or FindAllObjects as the other list factories are used.
    /// </summary>
    public class ListProcedureModifierFactory : ObjectFactory<ListProcedureModifier>
    {
        public ListProcedureModifierFactory(ObjectContext context) : base(context) { }
    }
}
