/*
 * Carries one account responsible party's unique id, display name and external id as plain
 * settable properties.
 */
using System;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch
{
    public class OnDemandResponsiblePartyInfoDto
    {
        public Guid AccountResponsiblePartyUid { get; set; }
        public string Name { get; set; }
        public string ExternalId { get; set; }
    }
}
