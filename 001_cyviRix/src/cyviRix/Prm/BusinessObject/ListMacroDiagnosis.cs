/*
 * Maps a row that links a macro, through the MacroUid Guid, to a diagnosis code and its
 * description, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMacroDiagnosis : EntityObject
    {
        public Guid ListMacroDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Code10 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CodeDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string LexicalCode { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A bare Guid: reading it never loads the macro, and setting it does not check the value
        /// against any ListMacro.
        /// </summary>
        public Guid MacroUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListMacroDiagnosisFactory : ObjectFactory<ListMacroDiagnosis>
    {
        public ListMacroDiagnosisFactory(ObjectContext context) : base(context) { }
    }
}
