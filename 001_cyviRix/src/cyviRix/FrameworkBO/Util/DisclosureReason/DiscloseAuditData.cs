namespace cyviRix.FrameworkBO.Util.DisclosureReason
{
    /// <summary>
    /// A disclosure described once for several patients: RecordDisclosureAuditCreator.CreateAudit(context, patientUid,
    /// data, suffix) writes it for each patient, with that patient's description.
    /// </summary>
    public class DiscloseAuditData : RecordDisclosureAuditCreationData
    {
    }
}
