/*
 * Names the SystemGuid visit type and clinical note type used for RefillFromHx, through
 * expression-bodied properties that read SystemGuid on each access.
 */
using System;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Rx
{
    public static class RxConstants
    {
        /// <summary>
        /// RefillFromHx Only
        /// </summary>
        public static Guid RefillFromHxOnlyVisitType => SystemGuid.VisitType_Refill;
        /// <summary>
        /// RefillFromHx Only
        /// </summary>
        public static Guid RefillFromHxOnlyClinicalNoteType => SystemGuid.ClinicalNoteType_Order;
    }
}
