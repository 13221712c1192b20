/*
 * Links a medication SIG to a disease by DiseaseUid, with a display order and inactive, deleted
 * and detached flags. MedicationSIG loads the SIG named by MedicationSIGUid, and a factory bound
 * to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelMedicationProblem : EntityObject
    {
        public Guid DiseaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDetached { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelMedicationProblemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Uses the same MedicationSIGUid name as the Guid property above, so both describe one
        /// link.
        /// </summary>
        public MedicationSIG MedicationSIG { get { return GetRelatedObject<MedicationSIG>("MedicationSIGUid"); } set { SetRelatedObject("MedicationSIGUid", value); } }
    }

    public class RelMedicationProblemFactory : ObjectFactory<RelMedicationProblem>
    {
        public RelMedicationProblemFactory(ObjectContext context) : base(context) { }
    }
}
