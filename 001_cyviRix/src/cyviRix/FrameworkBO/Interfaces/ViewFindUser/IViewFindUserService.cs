using AppService.Core.Models.Users;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.ViewFindUser
{
    /// <summary>
    /// This service provides a way to search for other users.
    /// <para>The service should be called with the string <c>quickSearch</c> to retrieve <c>ViewFindUserDto</c>
    /// objects.</para>
    /// </summary>
    public interface IViewFindUserService
    {
        /// <summary>
        /// Returns the users matching the quick search text.
        /// </summary>
        CommandResult<IEnumerable<ViewFindUserDto>> Get(ObjectContext objectContext, string quickSearch);

        /// <summary>
        /// Returns a single user by ID; a failed lookup comes back in the CommandResult.
        /// </summary>
        CommandResult<ViewFindUserDto> Get(ObjectContext objectContext, Guid id);
    }
}
