using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientProblem : EntityObject
    {
        public Guid PatientProblemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DiseaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsProcessed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
