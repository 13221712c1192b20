/*
 * Declares fetching a PossiblyDynamicFindControlBehavior by string id within an ObjectContext.
 */
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IAngularFindControlService
    {
        PossiblyDynamicFindControlBehavior GetPossiblyDynamicFindControlBehavior(ObjectContext context, string id);
    }
}
