/*
 * Serializable carrier holding an RTF and a text formatting template identifier plus the instance
 * uids handed to the formatting interpreter. The constructor fills every property with a new empty
 * object, so callers can add to them directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.FormattingTemplates;

namespace cyviRix.FrameworkBO.Services.DocumentGeneration.Models
{
    [Serializable]
    public class DocumentGenerationDetailsDto
    {
        public List<SerializeableInstanceUidWithObjectType> InstanceUidsForFormattingInterpreter { get; set; }

        public FormattingTemplateIdentifier RtfFormattingTemplateId { get; set; }
        public FormattingTemplateIdentifier TextFormattingTemplateId { get; set; }

        public DocumentGenerationDetailsDto()
        {
            RtfFormattingTemplateId = new FormattingTemplateIdentifier();
            TextFormattingTemplateId = new FormattingTemplateIdentifier();
            InstanceUidsForFormattingInterpreter = new List<SerializeableInstanceUidWithObjectType>();
        }

        /// <summary>
        /// True only when the list is non-null and has at least one entry, so it also holds after
        /// the setter assigns null.
        /// </summary>
        public bool AnyInstanceUidsSpecified()
        {
            return InstanceUidsForFormattingInterpreter != null && InstanceUidsForFormattingInterpreter.Any();
        }
    }
}
