using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Returns the list find control behavior registered under the given Id.
    /// </summary>
    public interface IDynamicFindControlService
    {
        ListFindControlBehavior GetListFindControlBehavior(ObjectContext oc, string Id);

        /// <summary>
        /// True for a behavior built on the fly from its list find table rather than read from the
        /// database.
        /// </summary>
        bool IsDynamicFindControlBehavior(ListFindControlBehavior find);
    }
}
