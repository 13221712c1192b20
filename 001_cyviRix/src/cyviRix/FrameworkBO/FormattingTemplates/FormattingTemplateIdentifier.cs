/*
 * Pairs a formatting template uid with the uid of the root object it is rendered against.
 */
using System;

namespace cyviRix.FrameworkBO.FormattingTemplates
{
    public class FormattingTemplateIdentifier
    {
        public Guid FormattingTemplateUid { get; set; }
        public Guid RootObjectUid { get; set; }
    }
}
