using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Contains all needed PE methods.
    /// </summary>
    public interface IPeService
    {
        /// <summary>
        /// Convert to the CppPEDescription entity to a custom dto.
        /// </summary>
        /// <param name="cppPeDescription">CPP entity.</param>
        /// <param name="readonlyContext">For a new readonly context if needed.</param>
        /// <returns>Converts the CppPEDescription to PrmPE.</returns>
        PrmPE ConvertToPrmPE(CppPEDescription cppPeDescription, ObjectContext readonlyContext = null);

        /// <summary>
        /// Convert to the ViewFindPEDescription entity to a custom dto.
        /// </summary>
        /// <param name="peDescription">ViewFindPEDescription entity.</param>
        /// <returns>Converts the CppPEDescription to PrmPE.</returns>
        PrmPE ConvertToPrmPE(ViewFindPEDescription peDescription);

        /// <summary>
        /// Convert to the VisitPE entity to a custom dto.
        /// </summary>
        /// <param name="visitPe">VisitPE entity.</param>
        /// <param name="readonlyContext">For a new readonly context if needed.</param>
        /// <returns>Converts the VisitPE to PrmPE.</returns>
        PrmPE ConvertToPrmPE(VisitPE visitPe, ObjectContext readonlyContext = null);
    }
}
