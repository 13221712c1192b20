/*
 * Names the statuses a medication can have on a given date. Each member has an explicit integer,
 * so reordering or inserting members does not change any existing status's number.
 */
namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The status of a medication on a date (MedicationSIG.GetMedicationStatus).</summary>
    public enum MedicationStatus
    {
        /// <summary>
        /// Unknown is zero, so it is the value of a MedicationStatus field that was never assigned.
        /// </summary>
        Unknown = 0,
        Active = 1,
        Current = 2,
        Deleted = 3,
        Disabled = 4,
        Discontinued = 5,
        Expired = 6,
        Historical = 7,
        History = 8,
        ImportedActive = 9,
        Inactive = 10,
        MaintenPastStopDate = 11,
        OverridePermanent = 12,
        Pending = 13,
        Refill = 14,
        Suspended = 15,
        SigDelete = 16,
        Removed = 17
    }
}
