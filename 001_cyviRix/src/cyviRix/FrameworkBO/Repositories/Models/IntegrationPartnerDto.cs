/*
 * Holds an integration partner's key and name, its inactive and test-mode flags, extra outbound
 * XML, and the FieldsEditorControlAqn and ActivationHandlerAqn strings.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class IntegrationPartnerDto
    {
        public Guid IntegrationPartnerUid { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }

        public bool TestMode { get; set; }

        public string AdditionalOutboundXml { get; set; }

        public string FieldsEditorControlAqn { get; set; }

        public string ActivationHandlerAqn { get; set; }
    }
}
