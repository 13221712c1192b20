/*
 * Carries one status value with an event, fixed when the arguments are built and readable only
 * through the Status property.
 */
using System;

namespace cyviRix.FrameworkBO.Util.Surescripts.PMBC
{
    public class PatientMedicationBenefitCheckEventArgs : EventArgs
    {
        private PatientMedicationBenefitCheckStatusEnum _status;
        /// <summary>
        /// Being internal, only code in the same assembly can create these arguments.
        /// </summary>
        internal PatientMedicationBenefitCheckEventArgs(PatientMedicationBenefitCheckStatusEnum status)
        {
            _status = status;
        }
        public PatientMedicationBenefitCheckStatusEnum Status
        {
            get
            {
                return _status;
            }
        }
    }
}
