using cyviRix.FrameworkBO;
using System.Linq;
using ApplicationServer.Interfaces;
using Neo.Core;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Interface class for registration service.
    /// </summary>
    public interface IRegistrationSvc
    {
        /// <summary>
        /// Gets a value indicating whether [call registration] [the specified database context].
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        /// <param name="forTest">(optional) if set to <c>true</c> [for test].</param>
        /// <returns>
        ///   <c>true</c> if [call registration] [the specified database context]; otherwise, <c>false</c>.
        /// </returns>
        bool CallRegistration(IDBContext dbContext, bool forTest);

        /// <summary>
        /// Gets the registration information from Confirmit.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <returns></returns>
        RegistrationInfo GetRegistrationInfo(ObjectContext objectContext);

        /// <summary>
        /// To get the registration settings.
        /// </summary>
        /// <param name="dbContext">Database context.</param>
        /// <param name="overrideJobEngine">Indicates if the registration services should skip verification of Job server.</param>        
        /// <returns>The registration settings dto created from the registration information.</returns>
        RegistrationInfoDto GetRegistrationSettings(IDBContext dbContext, bool overrideJobEngine = false);
    }
}
