/*
 * Records the outcome of moving an assessment form to another visit: source form id, target visit
 * id, whether it was added, vaccine changes, and message lists.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AssessmentMoveForwardResultDto
    {
        public bool AssessmentAdded { get; set; }
        /// <summary>
        /// The three lists start empty rather than null, so entries can be added without a null
        /// check.
        /// </summary>
        public List<string> Errors { get; set; } = new List<string>();
        public Guid FromVisitAssessmentFormId { get; set; }
        public bool HasVaccineChanges { get; set; }
        public List<string> SPsAddedMessages { get; set; } = new List<string>();
        public Guid ToVisitId { get; set; }
        public List<string> Warnings { get; set; } = new List<string>();
    }
}
