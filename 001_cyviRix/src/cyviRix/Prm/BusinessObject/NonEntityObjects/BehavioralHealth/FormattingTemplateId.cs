using System;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth
{
    /// <summary>The formatting template a message is generated from.</summary>
    public class FormattingTemplateId
    {
        public Guid Uid { get; set; }
        public string Name { get; set; }
    }
}
