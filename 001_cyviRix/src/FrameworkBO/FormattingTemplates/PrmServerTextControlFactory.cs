/*
 * Each Create call hands out a new PrmServerTextControl as an ITextControl, with no shared state.
 */
using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.FormattingTemplates
{
    public class PrmServerTextControlFactory : ITextControlFactory
    {
        public ITextControl Create()
        {
            return new PrmServerTextControl();
        }
    }
}
