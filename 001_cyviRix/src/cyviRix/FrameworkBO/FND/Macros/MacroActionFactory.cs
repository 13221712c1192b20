/*
 * Looks up a macro action by its string key in the injected service collection and returns the
 * Find result unchanged. Checks for a missing action are left to callers such as the activator.
 */
using cyviRix.FrameworkBO.Interfaces.FND.Macros;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;

namespace cyviRix.FrameworkBO.FND.Macros
{
	public sealed class MacroActionFactory : IMacroActionFactory
	{
		private readonly IServiceInstanceCollectionWithStringId<IMacroAction> serviceInstanceCollection;

		public MacroActionFactory(IServiceInstanceCollectionWithStringId<IMacroAction> serviceInstanceCollection)
		{
			this.serviceInstanceCollection = serviceInstanceCollection;
		}

		public IMacroAction GetAction(string aqn)
		{
			IMacroAction macroAction = serviceInstanceCollection.Find(aqn);
			return macroAction;
		}
	}
}
