/*
 * Returns the message document creator chosen by a type string passed as factoryType, mirroring
 * the sender factory's lookup by type.
 */
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.MessageDocument
{
    public interface IBehavioralHealthMessageDocumentCreatorFactory
    {
        IBehavioralHealthMessageDocumentCreator GetInstanceByMessageType(string factoryType);
    }
}
