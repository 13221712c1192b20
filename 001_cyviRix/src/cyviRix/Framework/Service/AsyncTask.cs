using System;
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// One service task the server runs in the background: its instance, arguments and contexts, and how it ended.
    /// </summary>
    public class AsyncTask
    {
        public AsyncTask(IServiceTask instance, object[] parameters, IContext[] contexts, bool autoDispose, string machineName)
        {
            ID = Guid.NewGuid();
            Instance = instance;
            Parameters = parameters;
            Contexts = contexts;
            AutoDispose = autoDispose;
            MachineName = machineName;
        }

        public Guid ID { get; }
        public IServiceTask Instance { get; }
        public object[] Parameters { get; }
        public IContext[] Contexts { get; }
        public string MachineName { get; }

        /// <summary>Whether the manager forgets the task as soon as it ends.</summary>
        public bool AutoDispose { get; set; }

        public Task Task { get; internal set; }
        public object Result { get; internal set; }
        public Exception ThrownException { get; internal set; }
        public bool IsCompleted => Task != null && Task.IsCompleted;
    }
}
