using System;
using System.Reflection;

namespace cyviRix.Framework.Util
{
    /// <summary>Calls a public static method of a type known only at run time.</summary>
    public static class VirtualStaticMethodCall
    {
        /// <summary>The named static method's return value; an exception the method throws comes out as it is.</summary>
        public static object Invoke(Type type, string methodName, object[] parameters)
        {
            MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            if (method == null)
            {
                throw new MissingMethodException(type.FullName, methodName);
            }
            try
            {
                return method.Invoke(null, parameters);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw ex.InnerException;
            }
        }
    }
}
