/*
 * Exposes one entry of the combined Rx workflow queue. Each entry holds the patient, visit,
 * provider and supervising provider, the service site, the workflow status, the queue time and a
 * readiness flag, plus the drug id and DEA schedule. ForeignKeyIndex records which source queue
 * the row came from, using the values of QueueType.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewRxWorkflowQueue2 : EntityObject
    {
        public int DEASchedule { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads the DEASchedule column as int?, so a missing schedule reads as null; DEASchedule
        /// types the same column as int.
        /// </summary>
        public int? DEAScheduleNull { get { return GetValue<int?>("DEASchedule"); } set { SetValue(value, "DEASchedule"); } }
        public string FdbMedid { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Holds a QueueType as its int value. For example, 1 cast to QueueType gives RefillRequest
        /// and 2 gives ChangePrescription.
        /// </summary>
        public int ForeignKeyIndex { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsReadyToPrescribe { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime RxWorkflowQueuedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid RxWorkflowStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SupervisingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>Which queue a row comes from; the view's ForeignKeyIndex holds it.</summary>
        public enum QueueType { UnsentPrescription = 0, RefillRequest = 1, ChangePrescription = 2 }
    }

    public class ViewRxWorkflowQueue2Factory : ObjectFactory<ViewRxWorkflowQueue2>
    {
        public ViewRxWorkflowQueue2Factory(ObjectContext context) : base(context) { }
    }
}
