/*
 * Declares loading an AidlKno2ConfigDto from an ObjectContext.
 */
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2
{
	public interface IAidlKno2Config
	{
		AidlKno2ConfigDto Load(ObjectContext objectContext);
	}
}
