/*
 * Holds one row of a procedure search. It carries the code, the description, the unit and the lab,
 * plus up to four procedure modifiers. Each modifier has both display text and a Uid. Every value
 * goes through the EntityObject GetValue/SetValue store.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindProcedure_DST : EntityObject
    {
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// FDB_MEDID is typed as a string here. ViewFindNDC holds medid as int?, so values moving
        /// between the two views need a conversion.
        /// </summary>
        public string FDB_MEDID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid HistoryGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// LaboratoryName and LaboratoryUid describe the same lab and should be set as a pair.
        /// </summary>
        public string LaboratoryName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LaboratoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// There are four modifier slots, 1 to 4. Each slot pairs its text with the Uid on the next
        /// line, and the two must stay in step when either is written.
        /// </summary>
        public string ProcedureModifier1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureModifier1Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProcedureModifier2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureModifier2Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProcedureModifier3 { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureModifier3Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProcedureModifier4 { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureModifier4Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ShortDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Unit { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
