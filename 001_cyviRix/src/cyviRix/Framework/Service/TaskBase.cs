using System;
using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// Describes one task the server runs: the class and method running it and its arguments (contexts first).
    /// </summary>
    public class TaskBase
    {
        public TaskBase(Type taskType, string taskName, params object[] arguments)
        {
            TaskType = taskType;
            TaskName = taskName;
            Arguments = arguments;
        }

        /// <summary>A task over one context, with no method name of its own.</summary>
        public TaskBase(Type taskType, IContext context) : this(taskType, null, context) { }

        public Type TaskType { get; }
        public string TaskName { get; }
        public object[] Arguments { get; }

        public override string ToString()
        {
            return TaskName == null ? TaskType?.Name : TaskType?.Name + "." + TaskName;
        }
    }
}
