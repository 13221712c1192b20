/*
 * Maps one audit row: when a change happened, the change text and description, the user,
 * workstation and last modifier, the table and primary key of the changed row, the patient and a
 * type string. AuditWorkflowLog writes rows of this type, with Type set to its AuditType constant
 * and the workflow log XML in Changes.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Audit : EntityObject
    {
        public DateTime ChangeDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Changes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RowPrimaryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string TableName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Type { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Workstation { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class AuditFactory : ObjectFactory<Audit>
    {
        public AuditFactory(ObjectContext context) : base(context) { }
    }
}
