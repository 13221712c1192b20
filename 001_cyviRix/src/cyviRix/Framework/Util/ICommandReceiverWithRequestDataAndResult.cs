using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Util
{
    /// <summary>The work of a command, given the request data the command was made with.</summary>
    public interface ICommandReceiverWithRequestDataAndResult<TRequestData>
    {
        ActionResult Execute(TRequestData requestData);
    }
}
