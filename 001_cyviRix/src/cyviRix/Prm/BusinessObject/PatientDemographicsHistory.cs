/*
 * Stores one demographics change entry for a patient as a single Changes string, whose format is
 * set by whoever writes it. The factory only binds to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientDemographicsHistory : EntityObject
    {
        public Guid PatientDemographicsHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Changes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientDemographicsHistoryFactory : ObjectFactory<PatientDemographicsHistory>
    {
        public PatientDemographicsHistoryFactory(ObjectContext context) : base(context) { }
    }
}
