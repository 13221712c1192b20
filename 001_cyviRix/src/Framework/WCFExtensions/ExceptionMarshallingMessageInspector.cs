using System;

namespace Framework.WCFExtensions
{
    /// <summary>Marks this process's requests to the application server.</summary>
    public class ExceptionMarshallingMessageInspector
    {
        /// <summary>The session id this process sends (header CustomSessionId), one per process.</summary>
        public static Guid CustomSessionId { get; } = Guid.NewGuid();
    }
}
