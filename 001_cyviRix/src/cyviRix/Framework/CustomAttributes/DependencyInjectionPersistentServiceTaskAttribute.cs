using System;

namespace cyviRix.Framework.CustomAttributes
{
    /// <summary>
    /// Marks a persistent service task that is created through the dependency-injection container
    /// (IPersistentServiceTaskFactory).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DependencyInjectionPersistentServiceTaskAttribute : Attribute
    {
    }
}
