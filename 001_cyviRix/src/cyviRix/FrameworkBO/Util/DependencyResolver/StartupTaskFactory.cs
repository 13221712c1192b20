using System;
using ApplicationServer.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using StructureMap;

namespace cyviRix.FrameworkBO.Util.DependencyResolver
{
    /// <summary>
    /// Creates startup tasks through the container, so their dependencies are injected.
    /// </summary>
    public class StartupTaskFactory : IStartupTaskFactory
    {
        private readonly IContainer container;

        public StartupTaskFactory(IContainer container)
        {
            this.container = container;
        }

        public IStartupTask CreateStartupTask(Type type)
        {
            return (IStartupTask)container.GetInstance(type);
        }
    }
}
