using AppService.Core.Models.AucCdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Cdsm
{
    /// <summary>
    /// Interface for handling CDSM local code repository operations.
    /// </summary>
    public interface ICdsmCodeService
    {
        /// <summary>
        /// Get local procedure codes filtered by code and designated as lab procedures.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="procedureCode">The procedure CPT4 code from the superbill.</param>
        /// <param name="modifier1">The AUC code modifier 1 from the superbill.</param>
        /// <param name="modifier2">The AUC code modifier 2 from the superbill.</param>
        /// <param name="modifier3">The AUC code modifier 3 from the superbill.</param>
        /// <param name="modifier4">The AUC code modifier 4 from the superbill.</param>
        /// <param name="visitUid">The visit for which the command is being executed.</param>
        /// <returns>The status of the AUC CDSM button.</returns>
        AucCdsmStatus GetAucCdsmButtonStatus(ObjectContext objectContext, string procedureCode, string modifier1, string modifier2, string modifier3, string modifier4, Guid? visitUid);

        /// <summary>
        /// Reconcile the set of local procedure codes, including subcodes, against the latest remote CDSM codes.
        /// The source of truth is the CDSM server.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="currentProcedures">The set of current procedures.</param>
        /// <returns>True if the procedures were saved, false otherwise.</returns>
        bool ReconcileCodes(ObjectContext objectContext, CdsmProcedures currentProcedures);
    }
}
