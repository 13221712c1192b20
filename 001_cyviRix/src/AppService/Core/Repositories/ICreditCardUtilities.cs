using cyviRix.Framework.Interfaces;

namespace AppService.Core.Repositories
{
    /// <summary>
    /// The card back office: answers a client's card request message.
    /// </summary>
    public interface ICreditCardUtilities
    {
        string ClientRequest(IDBContext idbContext, string requestMessage);
    }
}
