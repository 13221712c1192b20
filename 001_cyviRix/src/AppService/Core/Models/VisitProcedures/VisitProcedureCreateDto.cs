/*
 * Holds the options for adding a procedure to a visit: the procedure or panel, whether duplicates
 * are allowed, performed state, note copying, vaccine types and the visits the call is limited to.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.VisitProcedures
{
    public class VisitProcedureCreateDto
    {
        public bool IsAllowDuplicates { get; set; }
        /// <summary>
        /// Uses the full type name because its namespace has no using directive here.
        /// </summary>
        public cyviRix.Prm.BusinessObject.ProviderBase.AutoLinkDxCpts IsAutoLinkDxCpt { get; set; }
        public bool IsCopyProcedureNotes { get; set; }
        public bool IsPerformed { get; set; }
        public PatientProcedureHistoryMergeDto PatientProcedureHistoryMergeDto { get; set; }
        public string ProcedureCategoryId { get; set; }
        public Guid ProcedureId { get; set; }
        public string ProcedureName { get; set; }
        public Guid ProcedurePanelId { get; set; }
        public IEnumerable<Guid> RestrictedVisitIds { get; set; }
        public IEnumerable<Guid> TypeOfVaccines { get; set; }
    }
}
