/*
 * Bundles the PMBC, RFS and RTPS response DTOs so they travel as one object.
 */
using AppService.Core.Models.Surescripts.PMBC;

namespace AppService.Core.Models.Surescripts
{
    public class FormularyDetailsDto
    {
        public ResponseDto ResponsePMBC { get; set; }

        public RFS.ResponseDto ResponseRFS { get; set; }

        public RTPS.ResponseDto ResponseRTPS { get; set; }
    }
}
