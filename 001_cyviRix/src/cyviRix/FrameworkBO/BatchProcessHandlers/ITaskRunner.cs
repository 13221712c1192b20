using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.BatchProcessHandlers
{
    /// <summary>
    /// Runs the batch details in parallel; action is optional and may be null.
    /// </summary>
    internal interface IBatchProcessTaskRunner
    {
        /// <summary>
        /// Runs the given BatchProcessDetail items in parallel via their ProcessAQN.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="ct"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        Task RunAllAsync(IEnumerable<Guid> items, CancellationToken ct, string action = null);
    }

    public interface IRunningTaskDetails
    {
        /// <summary>
        /// Each Task gets added to this Dictionary together with its corresponding
        /// BatchProcessDetail.BatchProcessDetail Id. When the Task finishes (faulted, cancelled or successfully run to completion),
        /// that entry is removed from the collection.
        /// </summary>
        Dictionary<Guid, Task> Tasks { get; }
        /// <summary>
        /// How many tasks will be running. In the ctor we set it to the number of
        /// BatchProcessDetail rows that are in the BatchProcessUid on entry, but this counter gets decremental upon each 
        /// task finish (faulted, cancelled or successfully run to completion) irrespectively if that entry was previously in
        /// <see cref="Tasks"/> dictionary
        /// </summary>
        int ExpectedTaskCount { set; get; }
        /// <summary>
        /// Changes to Tasks and ExpectedTaskCount are meant to be made while holding this lock.
        /// </summary>
        object Lockable { get; }
    }

    /// <summary>
    /// The target class is resolved from its assembly qualified name when the action runs.
    /// </summary>
    public interface ITaskRunnerTarget
    {
        /// <summary>
        /// Runs the given action of the class named by its Assembly Qualified Name for one BatchProcessDetail.
        /// </summary>
        /// <param name="processAQN">Assembly Qualified Class Name</param>
        /// <param name="action"></param>
        /// <param name="db"></param>
        /// <param name="batchProcessUid"></param>
        /// <param name="batchProcessDetailUid"></param>
        /// <param name="ct"></param>
        void RunnableAction(string processAQN, string action, IDBContext db,
            Guid batchProcessUid, Guid batchProcessDetailUid, CancellationToken ct);
    }
}
