/*
 * Holds the patient medication rows of one subgroup within a PmlGroup.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FNC.Rx
{
    public class PmlSubgroup
    {
        public List<PmlPatientMedication> PatientMedications { get; set; }
    }
}
