using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Util
{
    /// <summary>A command bound to its receiver and its request data: running it runs the receiver on the data.</summary>
    public class CommandWithRequestDataAndResult<TRequestData> : ICommandWithActionResult
    {
        private readonly ICommandReceiverWithRequestDataAndResult<TRequestData> _receiver;
        private readonly TRequestData _requestData;

        public CommandWithRequestDataAndResult(ICommandReceiverWithRequestDataAndResult<TRequestData> receiver, TRequestData requestData)
        {
            _receiver = receiver;
            _requestData = requestData;
        }

        public ActionResult Execute()
        {
            return _receiver.Execute(_requestData);
        }
    }
}
