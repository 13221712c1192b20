namespace cyviRix.FrameworkBO.Services.Auditing
{
    /// <summary>
    /// Abstracts auditing.
    /// </summary>
    public interface IServerAuditService
    {
        /// <summary>
        /// Write out audit entry for a service. The implementation will queue up the write.
        /// </summary>
        void WriteAudit(AuditEntryDto auditEntryDto);
    }
}
