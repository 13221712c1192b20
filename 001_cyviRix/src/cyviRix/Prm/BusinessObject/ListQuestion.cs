/*
 * Maps a question row to typed properties and lists the patient history details whose QuestionUid
 * points at it. Nullable twins expose the Colwidth and FDB_HIC_SEQN columns with their nulls
 * intact. FieldNames and CurrentEntityName give column and entity names as strings for code that
 * refers to them by name.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListQuestion : EntityObject
    {
        public bool AllowMultiple { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid AnswerGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int Colwidth { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? ColwidthNull { get { return GetValue<int?>("Colwidth"); } set { SetValue(value, "Colwidth"); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// EffectiveDisplayOrder is a separate column from DisplayOrder, and nothing here derives
        /// it from DisplayOrder.
        /// </summary>
        public int? EffectiveDisplayOrder { get { return GetValue<int?>(); } set { SetValue(value); } }
        public string FDBIDType { get { return GetValue<string>(); } set { SetValue(value); } }
        public int FDB_HIC_SEQN { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? FDB_HIC_SEQNNull { get { return GetValue<int?>("FDB_HIC_SEQN"); } set { SetValue(value, "FDB_HIC_SEQN"); } }
        public string Header { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid HistoryGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>True for a row created in this context and not saved yet (the reconciliation trackers delete only those).</summary>
        public bool IsCreated { get { return Row.RowState == System.Data.DataRowState.Added; } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<PatientHistoryDetail> PatientHistoryDetailQuestion { get { return GetRelatedObjects<PatientHistoryDetail>("QuestionUid"); } }
        public Guid QuestionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// FieldNames.DisplayOrder and CurrentEntityName must stay equal to the column name and
        /// class name they spell, since nothing checks them against the real names.
        /// </summary>
        public static class FieldNames { public const string DisplayOrder = "DisplayOrder"; }
        public const string CurrentEntityName = "ListQuestion";
    }

    public class ListQuestionFactory : ObjectFactory<ListQuestion>
    {
        public ListQuestionFactory(ObjectContext context) : base(context) { }
    }
}
