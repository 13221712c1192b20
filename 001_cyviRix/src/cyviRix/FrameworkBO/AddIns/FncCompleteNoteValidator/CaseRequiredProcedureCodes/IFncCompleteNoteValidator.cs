using cyviRix.Framework.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.AddIns.FncCompleteNoteValidator.CaseRequiredProcedureCodes
{
    /// <summary>
    /// The sorted list's int key sets the order in which the data rows are handled.
    /// </summary>
    public interface ICaseRequiredProcedureCodesAddInCofigurationDataLoader
    {
        /// <summary>
        /// This method loads the data from the configuration xml document
        /// </summary>
        /// <param name="xml">value of the MiddleTier Parameter for this AddIn</param>
        /// <returns>List of data packages nicely sortted and ready to use</returns>
        SortedList<int, CaseRequiredProcedureCodeAddInData> LoadDataFromXml(string xml);
    }

    public interface INoteCompletionAllowedValidator
    {
       /// <summary>
       /// continueOnMatch tells the caller whether to keep checking later rows after this one
       /// matches.
       /// </summary>
       ActionResult IsCompletionAllowed(CaseRequiredProcedureCodeAddInData addInDataRow, out bool continueOnMatch);
    }

}
