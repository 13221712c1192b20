/*
 * Selects the patient message sender whose MessageType equals a requested string, from the set of
 * senders given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.EmailMessage;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.PortalMessage;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.TextMessage;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message
{
    public class BehavioralHealthSendMessageToPatientFactory : IBehavioralHealthSendMessageToPatientFactory
    {
        private readonly IEnumerable<IBehavioralHealthSendMessageToPatient> instances;

        public BehavioralHealthSendMessageToPatientFactory(IEnumerable<IBehavioralHealthSendMessageToPatient> instances)
        {
            this.instances = instances;
        }

        public IBehavioralHealthSendMessageToPatient GetInstanceByMessageType(string messageType)
        {
            // Matching uses ordinal, case-sensitive string equality and returns the first hit in
            // enumeration order, so with two senders both typed "email" the earlier one wins. With
            // no hit, the requested type becomes the message of a NotImplementedException.
            foreach (var instance in instances.Where(instance => instance.MessageType == messageType))
            {
                return instance;
            }
            throw new NotImplementedException(messageType);
        }
    }
}
