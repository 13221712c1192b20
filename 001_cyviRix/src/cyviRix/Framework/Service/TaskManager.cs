using System;
using System.Collections.Concurrent;
using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// Tracks the tasks a service call runs on this server: BeginTask starts timing one (by its class, context and
    /// calling machine) and gives its key; EndTask ends it, logging its duration.
    /// </summary>
    public static class TaskManager
    {
        private static readonly ConcurrentDictionary<Guid, TaskManagerUsing> Running = new ConcurrentDictionary<Guid, TaskManagerUsing>();

        public static Guid BeginTask(Type taskType, IContext context, string machineName)
        {
            Guid key = Guid.NewGuid();
            Running[key] = new TaskManagerUsing(new TaskBase(taskType, null, context, machineName), true);
            return key;
        }

        /// <summary>Ends the task; an unknown key is ignored.</summary>
        public static void EndTask(Guid key)
        {
            TaskManagerUsing task;
            if (Running.TryRemove(key, out task))
            {
                task.Dispose();
            }
        }
    }
}
