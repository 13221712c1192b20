/*
 * Declares one lookup that takes a database context and a routing request and returns the
 * recipients a message should be routed to.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.DravaTo.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Intelichart
{
    public interface IIcMessageRoutingService
    {
        IcMessageRecipients GetMessageRoutingRecipients(ObjectContext objectContext, IcMessageRoutingRequest messageRoutingRequest);
    }
}
