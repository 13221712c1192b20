namespace cyviRix.FrameworkBO.Util.Surescripts.PMBC
{
    /// <summary>
    /// Status of one patient medication benefit check, carried by PatientMedicationBenefitCheckEventArgs.
    /// </summary>
    public enum PatientMedicationBenefitCheckStatusEnum
    {
    }
}
