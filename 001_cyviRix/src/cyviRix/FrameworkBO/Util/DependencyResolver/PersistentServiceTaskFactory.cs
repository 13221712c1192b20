using System;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using StructureMap;

namespace cyviRix.FrameworkBO.Util.DependencyResolver
{
    /// <summary>
    /// Creates persistent service tasks through the container, so their dependencies are injected.
    /// </summary>
    public class PersistentServiceTaskFactory : IPersistentServiceTaskFactory
    {
        private readonly IContainer container;

        public PersistentServiceTaskFactory(IContainer container)
        {
            this.container = container;
        }

        public IServiceTask CreatePersistentServiceTask(Type type)
        {
            return (IServiceTask)container.GetInstance(type);
        }
    }
}
