using System;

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

        public Type TaskType { get; }
        public string TaskName { get; }
        public object[] Arguments { get; }

        public override string ToString()
        {
            return TaskType?.Name + "." + TaskName;
        }
    }
}
