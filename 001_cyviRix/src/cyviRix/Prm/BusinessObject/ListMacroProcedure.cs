/*
 * Maps a row that links a macro to a procedure by two bare Guids plus an IsPerformed flag, with a
 * factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMacroProcedure : EntityObject
    {
        public Guid ListMacroProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsPerformed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MacroUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// As with MacroUid, only the key is kept; neither Guid is resolved to an object here.
        /// </summary>
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListMacroProcedureFactory : ObjectFactory<ListMacroProcedure>
    {
        public ListMacroProcedureFactory(ObjectContext context) : base(context) { }
    }
}
