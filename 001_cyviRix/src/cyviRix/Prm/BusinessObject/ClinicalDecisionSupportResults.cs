/*
 * Keeps a clinical decision support response for a patient as a string, with the time its request
 * was generated, and a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ClinicalDecisionSupportResults : EntityObject
    {
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime RequestGeneratedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Response { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ClinicalDecisionSupportResultsFactory : ObjectFactory<ClinicalDecisionSupportResults>
    {
        public ClinicalDecisionSupportResultsFactory(ObjectContext context) : base(context) { }
    }
}
