using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientMedication : RelPatientMedicationBase
    {
        /// <summary>Removed from the patient's medication list (the row is inactivated).</summary>
        public bool IsDeletedDrug()
        {
            return InactiveDate > DateTime.MinValue;
        }

        /// <summary>Taken on the date: not removed, not discontinued, and the date within its overall start and stop dates.</summary>
        public bool IsActiveDrug(DateTime date)
        {
            if (IsDeletedDrug() || MedicationSIG == null || MedicationSIG.DiscontinueReasonUid != Guid.Empty)
                return false;
            return (!OverallStartDate.HasValue || OverallStartDate.DateTime.Date <= date.Date) && (!OverallStopDate.HasValue || date.Date <= OverallStopDate.DateTime.Date);
        }

        public bool IsMaintenanceDrug()
        {
            return MedicationSIG != null && MedicationSIG.IsMaintenanceDrug;
        }

        /// <summary>The reason the medication was discontinued ("" when it was not).</summary>
        public string DCReasonComment()
        {
            return MedicationSIG?.DiscontinueReason?.Name ?? "";
        }

        /// <summary>A prescribed medication still on the list can be changed.</summary>
        public bool CanChangeMedication()
        {
            return RelVisitMedication != null && !IsDeletedDrug();
        }

        /// <summary>Marks the medication as updated now (the argument some callers pass, null, is not used).</summary>
        public void UpdateCompleted(object unused = null)
        {
            LastModifiedDate = DateTime.Now;
        }

        /// <summary>A medication copies without the sigwriter when it has a quantity unit and its eRx status is no unknown, user-defined or failed drug.</summary>
        public static bool CanBeSuccessfullyCopiedAsIsWithoutSigwriter(Guid eRxStatusUid, Guid sigQuantityUnitOfMeasureUid)
        {
            return sigQuantityUnitOfMeasureUid != Guid.Empty && eRxStatusUid != SystemGuid.eRxUnknownDrugClassStatusUid
                && eRxStatusUid != SystemGuid.eRxUserDefinedDrugStatusUid && eRxStatusUid != SystemGuid.eRxFailedValidationStatusUid;
        }
    }

    public class RelPatientMedicationFactory : ObjectFactory<RelPatientMedication>
    {
        public RelPatientMedicationFactory(ObjectContext context) : base(context) { }
    }
}
