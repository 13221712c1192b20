using AppService.Core.Models.Security;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// IFindControlServiceFactory
    /// </summary>
    public interface IFindControlServiceFactory
    {
        /// <summary>
        /// TryGet
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="Id"></param>
        /// <param name="currentUserTokenType"></param>
        /// <param name="service"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        bool TryGet(ObjectContext oc, string Id, TokenType currentUserTokenType, out IFindControlService service, out string errorMsg);

        /// <summary>
        /// Get
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="Id"></param>
        /// <param name="currentUserTokenType"></param>
        /// <returns></returns>
        IFindControlService Get(ObjectContext oc, string Id, TokenType currentUserTokenType);
    }
}
