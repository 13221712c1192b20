/*
 * IsWrapped expects the reply body inside a sendEMEDIXComplianceResponse element in the given
 * namespace.
 */
using System.ServiceModel;

namespace cyviRix.FrameworkBO.TransactionPortal
{
	/// <summary>Wrapped response of the portal's sendEMEDIXCompliance operation.</summary>
	[MessageContract(WrapperName="sendEMEDIXComplianceResponse", WrapperNamespace="https://TransactionPortal/TransactionPortalService", IsWrapped=true)]
	public class sendEMEDIXComplianceResponse
	{
		/// <summary>
		/// The @ prefix lets the C# keyword serve as the member's name, so the body part is named
		/// return.
		/// </summary>
		[MessageBodyMember(Namespace="", Order=0)]
		public ComplianceResponseEMEDIX @return;
	}
}
