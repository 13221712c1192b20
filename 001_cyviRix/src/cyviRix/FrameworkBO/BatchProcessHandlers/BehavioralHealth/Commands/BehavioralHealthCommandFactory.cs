/*
 * Builds the send-messages command. It pairs a new receiver, which holds the database context and
 * every injected message sender, with the request DTO inside a generic command wrapper, so the
 * caller can run it with no arguments.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Commands
{
    public class BehavioralHealthCommandFactory:IBehavioralHealthCommandFactory
    {
        readonly IEnumerable<IBehavioralHealthMessageSender> BehavioralHealthMessageSenders;

        public BehavioralHealthCommandFactory(IEnumerable<IBehavioralHealthMessageSender> BehavioralHealthMessageSenders)
        {
            this.BehavioralHealthMessageSenders = BehavioralHealthMessageSenders;
        }

        /// <summary>
        /// A fresh receiver is made on each call, so commands never share a receiver. All receivers
        /// are handed the same sender collection held in the field.
        /// </summary>
        public ICommandWithActionResult CreateSendMessagesToSelectedPatientsCommand(IDBContext dbContext
            , SendMessagesToSelectedPatientsCommandDto commandDto)
        {
            SendMessagesToSelectedPatientsCommand receiver = new SendMessagesToSelectedPatientsCommand(dbContext, BehavioralHealthMessageSenders);
            return new CommandWithRequestDataAndResult<SendMessagesToSelectedPatientsCommandDto>(receiver, commandDto);
        }
    }
}
