/*
 * Enrolls a patient in a ListPatientProgram entry. PatientProgram loads the entry named by
 * PatientProgramUid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientProgram : EntityObject
    {
        /// <summary>
        /// Both dates are nullable, so a row may have no start or no end.
        /// </summary>
        public DateTime? EffectiveDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime? ExpirationDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public Guid PatientProgramUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListPatientProgram PatientProgram { get { return GetRelatedObject<ListPatientProgram>("PatientProgramUid"); } set { SetRelatedObject("PatientProgramUid", value); } }
    }
}
