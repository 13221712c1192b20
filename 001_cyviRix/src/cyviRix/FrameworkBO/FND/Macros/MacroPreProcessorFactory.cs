/*
 * Looks up a macro preprocessor by its string key in the injected service collection and passes
 * the Find result through unchanged. Callers check for a missing preprocessor and raise the error.
 */
using cyviRix.FrameworkBO.Interfaces.FND.Macros;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;

namespace cyviRix.FrameworkBO.FND.Macros
{
	public sealed class MacroPreProcessorFactory : IMacroPreProcessorFactory
	{
		private readonly IServiceInstanceCollectionWithStringId<IMacroPreProcessor> serviceInstanceCollection;

		public MacroPreProcessorFactory(IServiceInstanceCollectionWithStringId<IMacroPreProcessor> serviceInstanceCollection)
		{
			this.serviceInstanceCollection = serviceInstanceCollection;
		}

		public IMacroPreProcessor GetPreProcessor(string aqn)
		{
			var macroPreProcessor = serviceInstanceCollection.Find(aqn);
			return macroPreProcessor;
		}
	}
}
