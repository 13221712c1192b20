/*
 * A DTO that pairs an outbound transmission's key and type with its control XML.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class TransmissionOutboundDto
    {
        public Guid TransmissionOutboundUid { get; set; }

        public string TransmissionType { get; set; }

        public string TransmissionControlXml { get; set; }
    }
}
