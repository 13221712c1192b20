/*
 * Decides which users may access a visit by merging the visit's access Guids with those from the
 * provider.
 */
using System.Collections.Generic;
using AppService.Core.Models.Lists;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.ChartAccess.Interfaces {
	public interface IVisitAccessService {
		IEnumerable<UserGroupUserDto> GetUserGroupUsersWithAccess(ObjectContext objectContext, Visit visit, System.Guid providerUid);
      IEnumerable<System.Guid> GetMergedVisitAccessUids(Visit visit, System.Guid providerUid);
      /// <summary>
      /// This overload takes an existing list of access Guids to merge in, while the overload above
      /// builds the merge from the visit and provider alone.
      /// </summary>
      IEnumerable<System.Guid> GetMergedVisitAccessUids(List<System.Guid> accessUids, Visit visit, System.Guid providerUid);
   }
}
