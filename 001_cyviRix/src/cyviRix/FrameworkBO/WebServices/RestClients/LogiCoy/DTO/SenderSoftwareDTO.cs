/*
 * Describes the sending software by developer, product and version, as three plain string
 * properties with no logic.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO;
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO
{
    public class SenderSoftwareDTO
    {
        public string Developer { get; set; }
        public string Product { get; set; }
        public string Version { get; set; }
    }
}
