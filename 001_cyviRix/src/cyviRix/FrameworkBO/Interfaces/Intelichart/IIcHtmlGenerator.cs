using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Intelichart
{
    /// <summary>
    /// InteliChart HTML Generator
    /// Used to generate the HTML body which is the HTML that InteliChart processes for the patient-facing screens 
    /// </summary>
    /// <typeparam name="T">Input type of the HTML Generator</typeparam>
    public interface IIcHtmlGenerator<in T>
    {
        /// <summary>
        /// Generates HTML using the current ObjectContext
        /// </summary>
        /// <param name="localPerson">The person associated with the current DB user</param>
        /// <param name="changesDto">An optional input dto</param>
        /// <returns>An object including the generated HTML and an error message - Response may be instructions to refresh the screen</returns>
        IcGenerateHtmlResults GenerateHtml(cyviRix.Prm.BusinessObject.Person localPerson, T changesDto);

        /// <summary>
        /// Generates HTML using a separate ObjectContext
        /// </summary>
        /// <param name="objectContext">The object context for the DB connection</param>
        /// <param name="localPerson">The person associated with the current DB user</param>
        /// <param name="changesDto">An optional input dto</param>
        /// <returns>An object including the generated HTML and an error message - Response may be instructions to refresh the screen</returns>
        IcGenerateHtmlResults GenerateHtml(ObjectContext objectContext, cyviRix.Prm.BusinessObject.Person localPerson, T changesDto);
    }
}
