using System;

namespace cyviRix.Framework.CustomAttributes
{
    /// <summary>
    /// Marks a job class the job engine creates through the dependency-injection container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class JobDependencyInjectionAttribute : Attribute
    {
    }
}
