using System;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    /// <summary>
    /// Used as a parameter in the PrescriberGrant.
    /// </summary>
    [Flags]
    public enum ServiceLevel
    {
        /// <summary>
        /// Does not have any service level such as newrx, refill
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Can send a new prescription to a pharmacy
        /// </summary>
        New = 0x1,

        /// <summary>
        /// Can send a refill prescription to a pharmacy
        /// </summary>
        Refill = 0x2,

        /// <summary>
        /// Can send a change/renew/rx replacement prescription to a pharmacy
        /// </summary>
        Change = 0x4,

        /// <summary>
        /// Fill is bit 0x8; bits 0x80 and 0x1000 are not used by any member.
        /// </summary>
        Fill = 0x8,

        /// <summary>
        /// Can cancel an existing prescription at a pharmacy
        /// </summary>
        Cancel = 0x10,

        /// <summary>
        /// Values are single bits so service levels combine; New | Refill | Cancel = 0x13.
        /// </summary>
        MedHistory = 0x20,

        Eligibility = 0x40,

        /// <summary>
        /// Resupply is 0x100; 0x80 is skipped, so the values do not run contiguously.
        /// </summary>
        Resupply = 0x100,

        Census = 0x200,

        CCR = 0x400,

        EPCS = 0x800,

        /// <summary>
        /// IDProofSM is 0x2000; 0x1000 has no member.
        /// </summary>
        IDProofSM = 0x2000,

        CIMessage = 0x4000,

        CIEvent = 0x8000,

        /// <summary>
        /// Electronic prior authorization
        /// </summary>
        ePA = 0x10000,

        MedicationAdherence = 0x20000,

        HighRiskMedication = 0x40000,

        MissingMedication = 0x80000,

        RxFillIndicatorChange = 0x100000,

        PatMedBenefitCheck = 0x200000,

        SpecialtyPatientEnrollment = 0x400000,

        LongTermCare = 0x800000,

        /// <summary>
        /// PDC is 0x1000000, the highest bit; all values still fit in an int.
        /// </summary>
        PDC = 0x1000000
    }
}
