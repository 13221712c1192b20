/*
 * Records an education form given for a visit: its content as bytes with a content type, a
 * description, notes and a printed date, plus links to a report and a medication SIG.
 * VisitEduFormFactory creates instances in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitEduForm : EntityObject
    {
        /// <summary>
        /// Data and DataContentType are separate columns, so replacing Data without updating
        /// DataContentType leaves the two out of step.
        /// </summary>
        public byte[] Data { get { return GetValue<byte[]>(); } set { SetValue(value); } }
        public string DataContentType { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The LDM_ columns and PrintedDate exist only in nullable form, so null can be stored and
        /// returned.
        /// </summary>
        public int? LDM_ProgramIdNull { get { return GetValue<int?>("LDM_ProgramId"); } set { SetValue(value, "LDM_ProgramId"); } }
        public int? LDM_TransactionIdNull { get { return GetValue<int?>("LDM_TransactionId"); } set { SetValue(value, "LDM_TransactionId"); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime? PrintedDateNull { get { return GetValue<DateTime?>("PrintedDate"); } set { SetValue(value, "PrintedDate"); } }
        public Guid ReportUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitEduFormUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "VisitEduForm";
        /// <summary>
        /// EduForm resolves through an EduFormUid column that has no Guid property of its own, so
        /// the relation is the only way to change it here.
        /// </summary>
        public ListEduForm EduForm { get { return GetRelatedObject<ListEduForm>("EduFormUid"); } set { SetRelatedObject("EduFormUid", value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
    }

    public class VisitEduFormFactory : ObjectFactory<VisitEduForm>
    {
        public VisitEduFormFactory(ObjectContext context) : base(context) { }
    }
}
