/*
 * IsWrapped puts the body inside a sendEMEDIXCompliance element in the given namespace, with req
 * as its only part.
 */
using System.ServiceModel;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>Wrapped request of the portal's sendEMEDIXCompliance operation.</summary>
	[MessageContract(WrapperName="sendEMEDIXCompliance", WrapperNamespace="https://TransactionPortal/TransactionPortalService", IsWrapped=true)]
	public class sendEMEDIXComplianceRequest
	{
		/// <summary>
		/// The empty namespace leaves the req element unqualified inside the wrapper.
		/// </summary>
		[MessageBodyMember(Namespace="", Order=0)]
		public ComplianceRequest req;
	}
}
