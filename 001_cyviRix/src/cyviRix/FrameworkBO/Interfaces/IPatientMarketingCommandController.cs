using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using System.Threading.Tasks;
using SendMessagesToSelectedPatientsCommandDto = cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing.Commands.SendMessagesToSelectedPatientsCommandDto;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Controller for patient marketing commands.
    /// </summary>
    public interface IPatientMarketingCommandController
    {
        ///<summary>
        ///  Sends message to selected patients.
        /// </summary>
        /// <param name="dbContext">The DBContext.</param>
        /// <param name="commandDto">The command DTO.</param>
        /// <param name="serverUri">The Server URI.</param>
        /// <returns> The result of the execution.</returns>
        Task<ActionResult> SendMessageToSelectedPatients(IDBContext dbContext, SendMessagesToSelectedPatientsCommandDto commandDto, string serverUri = null);
    }
}
