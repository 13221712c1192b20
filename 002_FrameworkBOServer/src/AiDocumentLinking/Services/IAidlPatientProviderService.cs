/*
 * Declares a lookup from a Patient to a UserPRM within an ObjectContext.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
	public interface IAidlPatientProviderService
	{
		UserPRM LookForPatientProvider(ObjectContext objectContext, Patient patient);
	}
}
