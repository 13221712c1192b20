namespace cyviRix.Framework.Reporting
{
    /// <summary>
    /// What a workflow audit record is written from.
    /// </summary>
    public class WorkflowAuditWriteArgs
    {
        public string WorkflowDescription { get; set; }
        public WorkflowLog WorkflowLog { get; set; }
        public bool UseWorkflowDescriptionAsProvided { get; set; }
        public bool SupressRelAuditSuperbill { get; set; }
    }
}
