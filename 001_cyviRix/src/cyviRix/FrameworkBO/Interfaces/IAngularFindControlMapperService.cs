/*
 * Declares mapping a ListFindControlBehavior to a FindControlUIBehaviorDto, with the current user
 * as a second input.
 */
using AppService.Core.Models.FindControl;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IAngularFindControlMapperService
    {
        FindControlUIBehaviorDto MapToFindControlUIBehavior(
            ListFindControlBehavior findControlBehavior,
            ICurrentUserBase currentUser);
    }
}
