/*
 * Exception that TemplateGenerator throws when generated HTML contains known error text or a
 * generated PDF fails its header check.
 */
using System;

namespace cyviRix.FrameworkBO.FormattingTemplates
{
    public class TemplateGenerationException : Exception
    {
        public TemplateGenerationException()
        {
        }

        public TemplateGenerationException(string message)
            : base(message)
        {
        }

        public TemplateGenerationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
