using System;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    /// <summary>
    /// Names and describes a service class (id, version, name, description).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceInstanceAttribute : Attribute
    {
        public string ServiceID { get; set; }
        public string ServiceVersion { get; set; }
        public string ServiceName { get; set; }
        public string ServiceDescription { get; set; }
    }
}
