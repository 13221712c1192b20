using System;
using StructureMap;

namespace cyviRix.FrameworkBO.Util.DependencyResolver
{
    /// <summary>
    /// Instance creator named by [CustomInstanceCreator] on hosted service classes: creates them from the
    /// container the start builds from the registries, so their dependencies are injected.
    /// </summary>
    public class DependencyInjectionCreator
    {
        public static IContainer Container { get; set; }

        public object CreateInstance(Type type)
        {
            return Container.GetInstance(type);
        }
    }
}
