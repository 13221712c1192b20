/*
 * Resolves a macro action from its string key through the injected factory and forwards either a
 * processing request or a value request to it. Both entry points skip the lookup when the key is
 * null or empty: processing does nothing and the value request returns null. When the factory
 * yields no action, each logs the error and throws a DeveloperException, so a misconfigured key
 * surfaces instead of being ignored.
 */
using AppService.Core.Models.Macros;
using Neo.Core;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces.FND.Macros;
using cyviRix.FrameworkBO.ServerLogging;
using System;

namespace cyviRix.FrameworkBO.FND.Macros
{
	public class FndMacroActionActivator : IFndMacroActionActivator
	{
		private readonly IMacroActionFactory macroActionFactory;
		private readonly ILogByAssemblyLogger logger;

		public FndMacroActionActivator(IMacroActionFactory macroActionFactory, ILogByAssemblyLogger logger)
		{
			this.macroActionFactory = macroActionFactory;
			this.logger = logger;
		}

		/// <summary>
		/// The resolved action writes its output into the caller-supplied results object, because
		/// this method returns nothing itself.
		/// </summary>
		public void ProcessActionAQN(ObjectContext objectContext, ProcessMacroActionParameters processParameters, MacroExecutionResultDto results)
		{
			if (string.IsNullOrEmpty(processParameters.ActionAqn))
				return;

			IMacroAction instance = macroActionFactory.GetAction(processParameters.ActionAqn);
			if (instance == null)
			{
				string error = "FndMacroActionActivator - Could not create the Macro Action (ProcessActionAQN" + processParameters.ActionAqn;
				logger.Instance().Error(error);
				throw new DeveloperException(error);
			}

			instance.ProcessMacroAction(objectContext, processParameters, results);
		}

		public MacroActionValueDto GetMacroActionValue(ObjectContext context, ActionValueParameters valueParameters)
		{
			if (string.IsNullOrEmpty(valueParameters.ActionAqn))
				return null;

			IMacroAction instance = macroActionFactory.GetAction(valueParameters.ActionAqn);
			if (instance == null)
			{
				string error = "FndMacroActionActivator - Could not activate the Macro Action (GetMacroActionValue) for " + valueParameters.ActionAqn;
				logger.Instance().Error(error);
				throw new DeveloperException(error);
			}

			return instance.GetMacroActionValue(context, valueParameters);
		}
	}
}
