using AppService.Core.Models.Macros;
using Neo.Core;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces.FND.Macros;
using cyviRix.FrameworkBO.ServerLogging;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.FND.Macros
{
	public class FndPreProcessorActivator : IFndPreProcessorActivator
	{
		private readonly IMacroPreProcessorFactory macroPreProcessorFactory;
		private readonly ILogByAssemblyLogger logger;
		public FndPreProcessorActivator(IMacroPreProcessorFactory macroPreProcessorFactory, ILogByAssemblyLogger logger)
		{
			this.macroPreProcessorFactory = macroPreProcessorFactory;
            this.logger = logger;
		}

		/// <summary>
		/// Runs the PreProcessor configured for the macro, if any
		/// </summary>
		/// <returns>The list of macros that the initial macro must be expanded into, or null when the macro has no PreProcessor</returns>
		public List<MacroDefinitionDto> PreProcess(ObjectContext objectContext, MacroDefinitionDto macro, MacroGetDto macroGetDto)
		{
			// A null return means the macro has no PreProcessor, so the caller keeps the macro as
			// it is rather than expanding it.
			if (string.IsNullOrEmpty(macro.PreProcessAQN))
				return null;

			IMacroPreProcessor instance = macroPreProcessorFactory.GetPreProcessor(macro.PreProcessAQN);

			// A configured identifier that resolves to nothing is a setup error, so it is logged
			// and thrown instead of being treated like a macro with no PreProcessor.
			if(instance == null)
			{
				string error = "FndPreProcessorActivator - Could not activate the Macro PreProcessor for " + macro.PreProcessAQN;
				logger.Instance().Error(error);
				throw new DeveloperException(error);
			}

			return instance.PreProcess(objectContext, macro, macroGetDto);
		}
	}
}
