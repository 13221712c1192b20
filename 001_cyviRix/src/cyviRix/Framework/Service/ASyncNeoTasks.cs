using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using cyviRix.Framework.Util;
using Framework.Activation;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// A queue of calls (a type's method by name, with its arguments) that one background thread runs in order, so
    /// the caller returns before they run. A call's failure is logged and the queue goes on.
    /// </summary>
    public static class ASyncNeoTasks
    {
        private static readonly BlockingCollection<Tuple<string, string, object[]>> Queue = new BlockingCollection<Tuple<string, string, object[]>>();
        private static readonly Lazy<Thread> Worker = new Lazy<Thread>(StartWorker, LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>Queues typeName.method(arguments): a static method, or one of a new instance of the type.</summary>
        public static void AddItem(string typeName, string method, object[] arguments)
        {
            Queue.Add(Tuple.Create(typeName, method, arguments ?? new object[0]));
            Thread unused = Worker.Value;
        }

        /// <summary>The calls queued and not yet started.</summary>
        public static int Count => Queue.Count;

        private static Thread StartWorker()
        {
            var thread = new Thread(() =>
            {
                foreach (Tuple<string, string, object[]> item in Queue.GetConsumingEnumerable())
                {
                    Run(item.Item1, item.Item2, item.Item3);
                }
            });
            thread.IsBackground = true;
            thread.Name = "ASyncNeoTasks";
            thread.Start();
            return thread;
        }

        private static void Run(string typeName, string method, object[] arguments)
        {
            try
            {
                Type type = TypeResolver.GetTypeWithPartialName(typeName, true);
                MethodInfo info = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                    .First(m => m.Name == method && m.GetParameters().Length == arguments.Length);
                info.Invoke(info.IsStatic ? null : Activator.CreateInstance(type), arguments);
            }
            catch (Exception e)
            {
                Logging.LogError(Logging.MyLogger, "Queued call " + typeName + "." + method + " failed", e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }
    }
}
