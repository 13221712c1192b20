/*
 * A patient program entry with a color, toolbar text and the persons whose web access is linked to
 * it. It holds Id and PatientProgramUid as separate Guids.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FcPatientProgramDto
    {
        public string Color { get; set; }
        public string ExternalID { get; set; }
        public Guid Id { get; set; }
        public bool Inactive { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public Guid PatientProgramUid { get; set; }
        /// <summary>
        /// No initializer, so this stays null until set.
        /// </summary>
        public List<FcRelPatientProgramPersonWebDto> RelPatientProgramPersonWeb { get; set; }
        public string ToolbarText { get; set; }
        public bool UserDefined { get; set; }
    }
}
