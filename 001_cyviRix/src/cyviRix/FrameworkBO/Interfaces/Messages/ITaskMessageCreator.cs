/*
 * Creates a task message from the nested TaskMessageCreatorDto within the given context.
 */
using cyviRix.FrameworkBO.Messages;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    public interface ITaskMessageCreator
    {
        void CreateTaskMessage(ObjectContext objectContext, TaskMessageCreator.TaskMessageCreatorDto creatorDto);
    }
}
