using System;
using System.Collections.Generic;

using Neo.Core;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch
{
    /// <summary>
    /// Fetches the responsible party information for the given responsible party uids.
    /// </summary>
    public delegate List<OnDemandResponsiblePartyInfoDto> GetResponsiblePartiesDelegate(ObjectContext objectContext, List<Guid> viewResponsibleParties);

    /// <summary>
    /// Generates statement batch parameters.
    /// </summary>
    public interface IOnDemandStatementParameterCreator
    {
        /// <summary>
        /// Creates a set of batch parameters for the provided financial responsible party uid list.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="responsiblePartyUids">The responsible party uid list.</param>
        /// <param name="getResponsibleParties">Fetches the responsible party information.</param>
        /// <param name="mainAccountOnly"></param>
        /// <param name="skipPdfGeneration">When true, the PDF version of the statement is not included.</param>
        /// <returns>Batch Parameter string.</returns>
        string CreateParameters(ObjectContext objectContext, List<Guid> responsiblePartyUids, GetResponsiblePartiesDelegate getResponsibleParties, bool mainAccountOnly, bool skipPdfGeneration = false);
    }
}
