/*
 * Declares loading an AidlConfigDto from an ObjectContext.
 */
using FrameworkBO.Server.AiDocumentLinking.Models;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	public interface IAidlConfig
	{
		AidlConfigDto Load(ObjectContext objectContext);
	}
}
