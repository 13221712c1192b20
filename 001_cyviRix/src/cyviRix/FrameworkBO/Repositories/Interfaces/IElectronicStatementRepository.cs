using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    /// <summary>
    /// Configuration and message creation for electronic patient statements.
    /// </summary>
    public interface IElectronicStatementRepository
    {
        /// <summary>
        /// Checks if Electronic Statement preference is enabled.
        /// </summary>
        bool IsElectronicStatementsEnabled(ObjectContext objectContext);

        /// <summary>
        /// Uses the ElectronicStatement preference to build the name of the HL7Partner who is responsible
        /// for sending the electronic statement.  The HL7Partner must have the same SourceIdentifier as the
        /// ElectronicStatement preference.
        /// </summary>
        /// <returns>The name of the HL7Partner</returns>
        string GetActiveElectronicStatementPartnerName(ObjectContext objectContext);

        /// <summary>
        /// If the client has electronic statements enabled and the preference is configured properly, the HL7Partner
        /// that is responsible for sending the electronic statements is returned. The HL7Partner is responsible for
        /// uploading all electronic statements.
        /// </summary>
        /// <returns>The HL7Partner responsible for uploading electronic statements or null if the client is not configured properly.</returns>
        HL7Partner GetElectronicStatementsHl7PartnerIfActive(ObjectContext objectContext);

        /// <summary>
        /// Checks the customer number and test customer flag to determine if sending of electronic statements is enabled.
        /// </summary>
        bool IsEStatementsSendingEnabled(ObjectContext objectContext);

        /// <summary>
        /// Builds the HL7 message for the chosen details of one statement batch.
        /// </summary>
        void GenerateEStatementHL7Message(
            ObjectContext objectContext,
            Guid statementBatchUid,
            List<Guid> statementBatchDetailUids,
            Guid partnerHl7PartnerMessageUid);

        /// <summary>
        /// Reads a partner by UID with no check that electronic statements are active.
        /// </summary>
        HL7Partner GetHl7Partner(ObjectContext objectContext, Guid hl7PartnerUid);
    }
}
