/*
 * Builds a startup task instance from a runtime Type.
 */
using ApplicationServer.Interfaces;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
	public interface IStartupTaskFactory 
	{
		IStartupTask CreateStartupTask(Type type);
	}
}
