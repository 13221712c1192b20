namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The outcome of an action: whether it succeeded or was canceled, and a message.
    /// </summary>
    public class ActionResult
    {
        public bool IsSuccess { get; set; }
        public bool IsCanceled { get; set; }
        public string ResultMessage { get; set; }
    }
}
