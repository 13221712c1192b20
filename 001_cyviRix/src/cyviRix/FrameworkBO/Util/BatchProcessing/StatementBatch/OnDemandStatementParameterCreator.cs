using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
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

    /// <summary>
    /// Writes on-demand statement batch parameters in the form the statement batch's criteria loader reads: the
    /// responsible parties (findTextAccountResponsibleParty), on demand for all accounts or the main account only
    /// (prmTextBoxOnDemand) and whether the PDF is skipped (prmCheckBoxSkipPdfGeneration).
    /// </summary>
    public class OnDemandStatementParameterCreator : IOnDemandStatementParameterCreator
    {
        /// <summary>
        /// Empty when getResponsibleParties finds none of the given responsible parties.
        /// </summary>
        public string CreateParameters(ObjectContext objectContext, List<Guid> responsiblePartyUids, GetResponsiblePartiesDelegate getResponsibleParties, bool mainAccountOnly, bool skipPdfGeneration = false)
        {
            List<OnDemandResponsiblePartyInfoDto> parties = getResponsibleParties(objectContext, responsiblePartyUids) ?? new List<OnDemandResponsiblePartyInfoDto>();
            if (!parties.Any())
            {
                return string.Empty;
            }
            return new XElement("Parameters",
                Control("findTextAccountResponsibleParty", string.Join("; ", parties.Select(p => p.Name)),
                    new XAttribute("Guid", string.Join(";", parties.Select(p => p.AccountResponsiblePartyUid)))),
                Control("prmTextBoxOnDemand", mainAccountOnly ? "MainAccountOnly" : "All"),
                Control("prmCheckBoxSkipPdfGeneration", skipPdfGeneration.ToString())).ToString();
        }

        private static XElement Control(string name, string value, params object[] more)
        {
            return new XElement("Control", new XAttribute("Name", name), new XAttribute("Value", value ?? string.Empty), more);
        }
    }
}
