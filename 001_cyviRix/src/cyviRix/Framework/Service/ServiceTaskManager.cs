using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using Framework.Activation;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// Runs service tasks (IServiceTask) in the background of this server and keeps them by id until they are
    /// disposed (or, with autoDispose, until they end), so their status can be read and they can be cancelled.
    /// </summary>
    public class ServiceTaskManager : IServiceTaskManager
    {
        private static readonly ConcurrentDictionary<Guid, AsyncTask> Tasks = new ConcurrentDictionary<Guid, AsyncTask>();

        /// <summary>Creates the task type by its (assembly-qualified) name and starts it.</summary>
        public Guid StartServerAsyncTask(string typeName, object[] parameters, bool autoDispose, IContext[] contexts)
        {
            var instance = (IServiceTask)Activator.CreateInstance(TypeResolver.GetTypeWithPartialName(typeName, true));
            return StartServerAsyncTask(instance, parameters, autoDispose, contexts, Environment.MachineName);
        }

        /// <summary>Starts (again) a task instance with these parameters and contexts.</summary>
        public Guid StartServerAsyncTask(IServiceTask instance, object[] parameters, bool autoDispose, IContext[] contexts, string machineName)
        {
            var task = new AsyncTask(instance, parameters ?? new object[0], contexts ?? new IContext[0], autoDispose, machineName);
            Tasks[task.ID] = task;
            task.Task = Task.Run(() => Run(task));
            return task.ID;
        }

        /// <summary>The tasks held now whose instance is of this type.</summary>
        public static AsyncTask[] GetAsyncTask(Type type)
        {
            return Tasks.Values.Where(t => type.IsInstanceOfType(t.Instance)).ToArray();
        }

        public static AsyncTask GetAsyncTask(Guid id)
        {
            AsyncTask task;
            return Tasks.TryGetValue(id, out task) ? task : null;
        }

        /// <summary>Asks the task to stop; it ends at its next check of Cancel.</summary>
        public void Cancel(Guid id)
        {
            AsyncTask task = GetAsyncTask(id);
            if (task != null)
            {
                task.Instance.Cancel = true;
                if (task.IsCompleted && task.AutoDispose)
                {
                    Dispose(id);
                }
            }
        }

        /// <summary>Forgets the task.</summary>
        public void Dispose(Guid id)
        {
            AsyncTask task;
            Tasks.TryRemove(id, out task);
        }

        private void Run(AsyncTask task)
        {
            try
            {
                task.Result = task.Instance.Start(task.Parameters, task.Contexts);
            }
            catch (Exception e)
            {
                task.ThrownException = e;
                Logging.LogError(Logging.MyLogger, "Service task " + task.Instance.GetType().FullName + " failed", e);
            }
            finally
            {
                if (task.AutoDispose)
                {
                    Dispose(task.ID);
                }
            }
        }
    }
}
