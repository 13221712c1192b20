/*
 * Generates a message document string for a person from a formatting template id within an object
 * context; MessageType names the kind the implementation handles.
 */
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.MessageDocument
{
    public interface IBehavioralHealthMessageDocumentCreator
    {
        string MessageType { get; set; }

        string GenerateDocument(ObjectContext objectContext, Person person, FormattingTemplateId formattingTemplateId);
    }
}
