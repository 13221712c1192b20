/*
 * Describes one outstanding order row: procedure code and description, lab name, order code and
 * accession numbers, ordering provider, status and urgency names, notes, and order, due, start,
 * stop and visit dates.
 */
using System;

namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class OutstandingOrderDetailDto
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public int DisplayOrder { get; set; }
        /// <summary>
        /// All five dates are non-nullable DateTime, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime DueDate { get; set; }
        public string IDC10 { get; set; }
        public bool IsPerformed { get; set; }
        public string LabAccessionNumber { get; set; }
        public string LabName { get; set; }
        public string LabOrderCode { get; set; }
        public string Notes { get; set; }
        public DateTime OrderDate { get; set; }
        public Guid Pk { get; set; }
        public string PrmAccessionNumber { get; set; }
        /// <summary>
        /// ProcedureUid is a string here, unlike the Guid Pk.
        /// </summary>
        public string ProcedureUid { get; set; }
        public string ProviderName { get; set; }
        public DateTime StartDate { get; set; }
        public string StatusName { get; set; }
        public DateTime StopDate { get; set; }
        public string UrgencyName { get; set; }
        public DateTime VisitDate { get; set; }
    }
}
