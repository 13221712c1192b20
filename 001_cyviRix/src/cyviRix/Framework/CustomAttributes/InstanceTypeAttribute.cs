using System;

namespace cyviRix.Framework.CustomAttributes
{
    /// <summary>
    /// Names a service implementation (ClassName) and the id it is looked up by among its siblings (InstanceId).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class InstanceTypeAttribute : Attribute
    {
        public string ClassName { get; set; }
        public string InstanceId { get; set; }
        /// <summary>Whether this is the implementation used when no instance id is asked for.</summary>
        public bool IsDefault { get; set; }
    }
}
