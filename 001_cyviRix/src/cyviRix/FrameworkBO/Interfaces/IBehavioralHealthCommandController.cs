/*
 * Sends messages to selected patients for a database context and command DTO, returning an
 * ActionResult.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Commands;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IBehavioralHealthCommandController
    {
        ActionResult SendMessageToSelectedPatients(IDBContext dbContext, SendMessagesToSelectedPatientsCommandDto commandDto);
    }
}
