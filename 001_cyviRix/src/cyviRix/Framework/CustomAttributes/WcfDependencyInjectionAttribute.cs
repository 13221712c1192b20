using System;

namespace cyviRix.Framework.CustomAttributes
{
    /// <summary>
    /// Marks a WCF service contract whose implementation the host creates through the dependency-injection container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false)]
    public class WcfDependencyInjectionAttribute : Attribute
    {
    }
}
