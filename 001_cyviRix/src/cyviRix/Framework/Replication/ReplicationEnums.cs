/*
 * Defines transfer directions, replication task states and scheduler states, each stored as a
 * small integer.
 */
namespace cyviRix.Framework.Replication
{
    public enum TransferDirection : short
    {
        Bidirection = 0,
        Download = 1,
        Upload = 2
    }

    public enum ReplicationServiceTaskState : short
    {
        none = 0,
        run = 1,
        processStart = 2,
        terminate = 3
    }

    public enum ReplicationSchedulerState : int
    {
        run = 0,
        /// <summary>
        /// start is an alias of run, both 0, so the two compare equal and ToString may return
        /// either name.
        /// </summary>
        start = run,
        terminate = 1
    }
}
