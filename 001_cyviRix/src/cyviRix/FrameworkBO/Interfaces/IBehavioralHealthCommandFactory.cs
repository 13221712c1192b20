/*
 * Builds, as an ICommandWithActionResult, the command that sends messages to selected patients
 * from a database context and a DTO.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Commands;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IBehavioralHealthCommandFactory
    {
        ICommandWithActionResult CreateSendMessagesToSelectedPatientsCommand(IDBContext dbContext, SendMessagesToSelectedPatientsCommandDto commandDto);
    }
}
