using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// A command that runs and reports its outcome.
    /// </summary>
    public interface ICommandWithActionResult
    {
        ActionResult Execute();
    }
}
