using System;
using System.Linq;

namespace Framework.Activation
{
    /// <summary>
    /// Finds types by (partial or assembly-qualified) name among the loaded assemblies, or by a business object's
    /// (entity's) name, and creates their instances.
    /// </summary>
    public static class TypeResolver
    {
        /// <summary>
        /// The type named by an assembly-qualified, full or partial ("Namespace.Type, Assembly") name.
        /// </summary>
        public static Type GetTypeWithPartialName(string typeName, bool throwOnError)
        {
            Type type = Type.GetType(typeName, false);
            if (type == null)
            {
                string name = typeName.Split(',')[0].Trim();
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(name, false))
                    .FirstOrDefault(t => t != null);
                if (type == null && name.IndexOf('.') < 0)
                {
                    // A bare business-object name (as an export's element names) is its entity class.
                    type = Neo.Core.Util.DefaultEntityMapFactory.SharedInstance.GetMap(name, false)?.ObjectType;
                }
            }
            if (type == null && throwOnError)
            {
                throw new TypeLoadException("Type not found: " + typeName);
            }
            return type;
        }

        public static object CreateInstance(string typeName)
        {
            return Activator.CreateInstance(GetTypeWithPartialName(typeName, true));
        }

        public static object CreateInstance(string typeName, params object[] args)
        {
            return Activator.CreateInstance(GetTypeWithPartialName(typeName, true), args);
        }

        public static T CreateInstance<T>(string typeName)
        {
            return (T)CreateInstance(typeName);
        }
    }
}
