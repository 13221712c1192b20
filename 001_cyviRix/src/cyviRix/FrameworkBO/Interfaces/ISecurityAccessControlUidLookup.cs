using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// To allow describing rules that let a user see whose ChartCopy, ChartNote, etc. they are allowed to see, based on who created it.
    /// </summary>
    public interface ISecurityAccessControlUidLookup
    {
        /// <summary>
        /// Checks whether the user may act with another user's access for the given access control
        /// object.
        /// </summary>
        bool DoesUserHavePermissionAsAnotherUser(ObjectContext objectContext, System.Guid userUid,
            System.Guid accessControlObjectUid, System.Guid otherUserUid);
        /// <summary>
        /// Lists the uids the user may access under this access control object.
        /// </summary>
        IList<Guid> UidsWithAccessControlSecurity(ObjectContext objectContext, System.Guid userUid,
            System.Guid accessControlObjectUid);
    }
}
