using System;
using System.Linq;
using System.Reflection;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using Framework.Activation;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// Runs a method of a server type in this process: a static method, or one of a new instance. The method's
    /// first parameter gets the server context, or the server's database when it asks for a database context.
    /// </summary>
    public class SyncTaskManager : ISyncTaskManager
    {
        public object StartServerSyncTaskContext(string typeName, PRMServerContext serverContext, string machineName, string method, params object[] parameters)
        {
            return Run(TypeResolver.GetTypeWithPartialName(typeName, true), serverContext, method, parameters);
        }

        /// <summary>Runs type.method(context, parameters...) here; the called method's exception is rethrown as it is.</summary>
        public static object Run(Type type, PRMServerContext serverContext, string method, object[] parameters)
        {
            parameters = parameters ?? new object[0];
            int count = parameters.Length;
            MethodInfo info = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == method && m.GetParameters().Length > 0)
                .OrderByDescending(m => m.GetParameters().Length == count + 1)
                .FirstOrDefault(m => IsParamArray(m) || (m.GetParameters().Length >= count + 1 && m.GetParameters().Skip(count + 1).All(p => p.IsOptional)));
            if (info == null)
            {
                throw new MissingMethodException(type.FullName, method);
            }
            ParameterInfo[] declared = info.GetParameters();
            object[] arguments = new object[declared.Length];
            arguments[0] = ContextFor(declared[0].ParameterType, serverContext);
            if (IsParamArray(info) && !(count == 1 && parameters[0] is object[]))
            {
                arguments[1] = parameters;
            }
            else
            {
                for (int i = 1; i < declared.Length; i++)
                {
                    arguments[i] = i <= count ? parameters[i - 1] : declared[i].DefaultValue;
                }
            }
            object target = info.IsStatic ? null : Activator.CreateInstance(type);
            try
            {
                return info.Invoke(target, arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>A task's Start(context, params object[]): the caller's values all go into the array.</summary>
        private static bool IsParamArray(MethodInfo method)
        {
            ParameterInfo[] declared = method.GetParameters();
            return declared.Length == 2 && declared[1].IsDefined(typeof(ParamArrayAttribute), false);
        }

        private static object ContextFor(Type parameterType, PRMServerContext serverContext)
        {
            if (serverContext != null && !parameterType.IsInstanceOfType(serverContext) && parameterType.IsInstanceOfType(serverContext.PrmDatabase))
            {
                return serverContext.PrmDatabase;
            }
            return serverContext;
        }
    }
}
