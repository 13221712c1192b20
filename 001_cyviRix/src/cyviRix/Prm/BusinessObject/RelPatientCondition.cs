/*
 * Ties a patient to a condition from ListPatientCondition, and the row has its own
 * RelPatientConditionUid key. Patient and PatientCondition load the objects named by PatientUid
 * and PatientConditionUid. A factory bound to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientCondition : EntityObject
    {
        public Guid RelPatientConditionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientConditionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Patient Patient { get { return GetRelatedObject<Patient>("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
        public ListPatientCondition PatientCondition { get { return GetRelatedObject<ListPatientCondition>("PatientConditionUid"); } set { SetRelatedObject("PatientConditionUid", value); } }
    }

    public class RelPatientConditionFactory : ObjectFactory<RelPatientCondition>
    {
        public RelPatientConditionFactory(ObjectContext context) : base(context) { }
    }
}
