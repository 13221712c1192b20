/*
 * Diagnostic reply describing the running host and application: environment names, host name, IPv4
 * addresses, and application name and version. A nested EchoResponseConfigInfo gives the
 * configuration source URI, environment, config version and settings URL.
 * ConfigWasLoadedFromTheApi is a string, not a bool.
 */
using System.Collections.Generic;

namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class EchoResponse
    {
        public string AspNetCoreEnvironment { get; set; }
        
        public string HostEnvironmentName { get; set; }
        
        public string HostName { get; set; }
        
        public List<string> Ipv4AddressList { get; set; }
        
        public string ApplicationName { get; set; }
        
        public string ApplicationVersion { get; set; }
        
        public string ConfigWasLoadedFromTheApi { get; set; }
        
        public EchoResponseConfigInfo ConfigInfo { get; set; }
    }
    
    public class EchoResponseConfigInfo
    {
        public System.Uri ConfigRetrieverApiUri { get; set; }
        
        public string EnvironmentName { get; set; }
        
        public string ConfigVersion { get; set; }
        
        public string AppSettingsUrl { get; set; }
    }
}
