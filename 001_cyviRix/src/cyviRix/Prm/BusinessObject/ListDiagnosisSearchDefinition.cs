/*
 * Maps a diagnosis search definition row whose Definition column holds text. The factory binds the
 * type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDiagnosisSearchDefinition : EntityObject
    {
        public Guid ListDiagnosisSearchDefinitionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Definition { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListDiagnosisSearchDefinitionFactory : ObjectFactory<ListDiagnosisSearchDefinition>
    {
        public ListDiagnosisSearchDefinitionFactory(ObjectContext context) : base(context) { }
    }
}
