/*
 * Picks a message document creator from the injected set by its MessageType string, so callers
 * choose a rendering style by name, such as "email", "portal" or "text".
 */
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.MessageDocument
{
    public class BehavioralHealthMessageDocumentCreatorFactory: IBehavioralHealthMessageDocumentCreatorFactory
    {
        readonly IEnumerable<IBehavioralHealthMessageDocumentCreator> messageDocumentCreators;
        public BehavioralHealthMessageDocumentCreatorFactory(IEnumerable<IBehavioralHealthMessageDocumentCreator> messageDocumentCreators)
        {
            this.messageDocumentCreators = messageDocumentCreators;
        }

        /// <summary>
        /// Returns the first creator, in enumeration order, whose MessageType equals messageType
        /// under case-sensitive ordinal string equality. An unknown type throws
        /// NotImplementedException carrying the requested name.
        /// </summary>
        public IBehavioralHealthMessageDocumentCreator GetInstanceByMessageType(string messageType)
        {
            foreach (IBehavioralHealthMessageDocumentCreator smsMessageDocCreator in messageDocumentCreators.Where(creator => creator.MessageType == messageType))
            {
                return smsMessageDocCreator;
            }
            throw new NotImplementedException(messageType);
        }
    }
}
