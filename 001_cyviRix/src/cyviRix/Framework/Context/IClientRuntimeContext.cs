using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Context
{
    /// <summary>
    /// The client program's runtime: the application server it talks to and the mobile API it calls.
    /// </summary>
    public interface IClientRuntimeContext : IContext
    {
        PRMServerContext Server { get; }
        string MobileUrl { get; }
        string MobileToken { get; }
    }
}
