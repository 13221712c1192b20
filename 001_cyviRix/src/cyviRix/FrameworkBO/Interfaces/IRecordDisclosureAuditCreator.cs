using cyviRix.FrameworkBO.Util.DisclosureReason;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Interface for Record Disclosure Audit
    /// </summary>
    public interface IRecordDisclosureAuditCreator
    {
        /// <summary>
        /// Create paitent audit for disclosure.
        /// </summary>
        /// <param name="objectContext">Gets the objectContext.</param>
        /// <param name="rdacd"> Gets the paitent audit informations for disclosure.</param>
        void CreateAudit(ObjectContext objectContext, RecordDisclosureAuditCreationData rdacd);

        /// <summary>
        /// Create Paitent audit for disclosure.
        /// </summary>
        /// <param name="objectContext">Gets the objectContext.</param>
        /// <param name="dad">Gets the paitent audit informations for disclosure.</param>
        /// <param name="suffix">Gets the suffix.</param>
        void CreateAudit(ObjectContext objectContext, Guid patientUid, DiscloseAuditData dad, string suffix = null);
    }
}
