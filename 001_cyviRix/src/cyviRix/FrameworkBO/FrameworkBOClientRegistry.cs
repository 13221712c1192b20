using System;
using StructureMap;

namespace cyviRix.FrameworkBO
{
    /// <summary>
    /// StructureMap registry for the client-side types of this assembly (the cyviRix.Prm.Client namespaces);
    /// FrameworkBORegistry leaves the types claimed here out of its own scan.
    /// </summary>
    public class FrameworkBOClientRegistry : Registry
    {
        public FrameworkBOClientRegistry()
        {
            Scan(x =>
            {
                x.AssemblyContainingType<FrameworkBOClientRegistry>();
                x.WithDefaultConventions();
                x.Include(IsClientRegistryType);
            });
        }

        /// <summary>
        /// True for the types this registry registers.
        /// </summary>
        public static bool IsClientRegistryType(Type t)
        {
            return t.Namespace != null && t.Namespace.StartsWith("cyviRix.Prm.Client", StringComparison.Ordinal);
        }
    }
}
