using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsParametersLoader
    {
        /// <summary>
        /// Loads the parameters from the XML string
        /// </summary>
        /// <param name="xmlParameters">Parameters submitted by the user</param>
        /// <returns>CombinedUDSParameters</returns>
        CombinedUDSParameters Load(string xmlParameters);
    }
}
