using System.Collections.Generic;
using System.Threading.Tasks;
using AppService.Core.Models.AppointmentQueue;

namespace FrameworkBO.Server.Interfaces.PatientMenu
{
    /// <summary>
    /// One entry of the patient action menu; Name keys it and DisplayOrder places it.
    /// </summary>
    public interface IPatientMenuItem
    {
        string Name { get; }
        int DisplayOrder { get; }
        Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext);
    }
}
