/*
 * Bundles what a per-patient sender needs for one send. The detail document and counters are
 * shared objects, so the sender's updates show up in the caller's batch documents.
 */
using Neo.Core;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message
{
    public class SendMessageToPatientContext
    {
        public ObjectContext ObjectContext { get; set; }
        public FormattingTemplateId FormattingTemplateId { get; set; }
        public BehavioralHealthBatchDetailXml DetailDocument { get; set; }
        public string Subject { get; set; }
        public BehavioralHealthSendCounterData SendCounters { get; set; }
    }
}
