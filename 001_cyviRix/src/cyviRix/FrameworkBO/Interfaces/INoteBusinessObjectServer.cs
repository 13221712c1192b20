using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using cyviRix.Framework.Context;
using PRM = cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO;
using Neo.Core;
using AppService.Core.Models.FNC;
using AppService.Core.Models.IMO.ImoProblem.Results;
using static AppService.Core.Models.IMO.ImoProblem.Results.ImoTermDto;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Interface for shared functionalities between note BOS in Win Forms and MAUI.
    /// </summary>
    public interface INoteBusinessObjectServer
    {
        /// <summary>
        /// Add Diagnosis to visit.
        /// </summary>
        /// <param name="dxs">Diagnosis dtos to add.</param>        
        /// <param name="add2Bottom">To add the diagnosis to the bottom.</param>
        /// <param name="checkExists">To check if the dx already exists on the visit.</param>
        /// <param name="refreshHCC">To refresh if HCC triggered.</param>
        /// <returns></returns>
        Task<IEnumerable<AddDxResultsDto>> AddDxs(IEnumerable<DxDto> dxs, CurrentUserDto user, IDiagnosisAddIn diagnosisAddIn, ObjectContext readOnlyContext, Visit visit, bool add2Bottom = false, bool checkExists = true,
            bool refreshHCC = true);

        /// <summary>
        /// Add Diagnosis to visit.
        /// </summary>
        /// <param name="dx">Diagnosis to add.</param>
        /// <param name="user">Current user.</param>
        /// <param name="diagnosisAddIn">Diagnosis that can be injected in and used to indicate the diagnosis that is added to the visit.</param>
        /// <param name="readOnlyContext">Readonly object context.</param>
        /// <param name="visit">Current abd active visit.</param>
        /// <param name="add2Bottom">To add the diagnosis to the bottom.</param>
        /// <param name="checkExists">To check if the dx already exists on the visit.</param>
        /// <param name="refreshHCC">To refresh if HCC triggered.</param>
        /// <returns>The added dx.</returns>
        Task<AddDxResultsDto> AddDx(DxDto dx, CurrentUserDto user, IDiagnosisAddIn diagnosisAddIn, ObjectContext readOnlyContext, Visit visit, bool add2Bottom = false, bool checkExists = true,
            bool refreshHCC = true);

        /// <summary>
        /// Remove Diagnosis from visit.
        /// </summary>
        /// <param name="visitDx">Diagnosis to remove.</param>
        /// <param name="dto">Current user.</param>
        /// <param name="visit">The current visit initialized of null.</param>
        /// <param name="user">Current user.</param>
        /// <param name="eventTag">Eventtag.</param>
        /// <returns>The current visit diagnosis.</returns>
        Task<VisitDiagnosis> RemoveDx(VisitDiagnosis visitDx, CurrentUserDto user, Visit visit = null, string eventTag = null);

        /// <summary>
        /// Remove Diagnoses from visit from Dx Dto list.
        /// </summary>
        /// <param name="visitDx">List of diagnoses to remove.</param>
        /// <param name="user">Current user.</param>
        /// <param name="visit">The current visit initialized of null.</param>
        /// <param name="user">Current user.</param>
        /// <param name="eventTag">Eventtag.</param>
        /// <returns>The current visit diagnosis.</returns>
        Task<VisitDiagnosis> RemoveDxs(IEnumerable<DxDto> dxDtos, CurrentUserDto user, Visit visit = null, string eventTag = null);

        /// <summary>
        /// Remove Diagnoses from visit from Dx Dto list.
        /// </summary>
        /// <param name="visitDx">List of diagnoses to remove.</param>
        /// <param name="user">Current user.</param>
        /// <param name="visit">The current visit initialized of null.</param>
        /// <param name="user">Current user.</param>
        /// <param name="eventTag">Eventtag.</param>
        /// <returns>The current visit diagnosis.</returns>
        Task<VisitDiagnosis> RemoveDxs(List<VisitDiagnosis> visitDxs, CurrentUserDto user, Visit visit, string eventTag = null);

        /// <summary>
        /// Create primary or bilateral list to be saved in the visit dx.
        /// </summary>
        /// <param name="imoTermDtos">Imo term result list.</param>
        /// <returns>Lists of primary and bilateral.</returns>
        (List<ImoDiagnosisDto> primaries, List<ImoDiagnosisDto> bilaterals) CreatePrimaryBilateralList(IList<ImoTermDto> imoTermDtos);
    }
}
