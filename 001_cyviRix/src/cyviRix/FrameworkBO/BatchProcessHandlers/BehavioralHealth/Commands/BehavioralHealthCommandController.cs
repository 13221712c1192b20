/*
 * Exposes one entry point for sending messages to selected patients. It asks the injected factory
 * for a command bound to the given database context and request, runs it, and returns its result.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Commands
{
    public class BehavioralHealthCommandController: IBehavioralHealthCommandController
    {
        readonly IBehavioralHealthCommandFactory BehavioralHealthCommandFactory;

        public BehavioralHealthCommandController(IBehavioralHealthCommandFactory BehavioralHealthCommandFactory)
        {
            this.BehavioralHealthCommandFactory = BehavioralHealthCommandFactory;
        }

        /// <summary>
        /// Building and running are separate steps, so the factory decides which receiver and
        /// senders back the command. Whatever ActionResult Execute reports, success or failure, is
        /// passed back unchanged.
        /// </summary>
        public ActionResult SendMessageToSelectedPatients(IDBContext dbContext, SendMessagesToSelectedPatientsCommandDto commandDto)
        {
            ICommandWithActionResult command = BehavioralHealthCommandFactory.CreateSendMessagesToSelectedPatientsCommand(dbContext, commandDto);
            ActionResult actionResult = command.Execute();
            return actionResult;
        }
    }
}
