/*
 * Links a case authorization to a ListDiagnosis, with its own RelCaseAuthorizationDxUid key and a
 * factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCaseAuthorizationDx : EntityObject
    {
        public Guid RelCaseAuthorizationDxUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Diagnosis and DiagnosisUid below both work on the DiagnosisUid column.
        /// </summary>
        public ListDiagnosis Diagnosis { get { return GetRelatedObject<ListDiagnosis>("DiagnosisUid"); } set { SetRelatedObject("DiagnosisUid", value); } }
        public Guid DiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelCaseAuthorizationDxFactory : ObjectFactory<RelCaseAuthorizationDx>
    {
        public RelCaseAuthorizationDxFactory(ObjectContext context) : base(context) { }
    }
}
