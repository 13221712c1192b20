/*
 * Supplies an ITextControl through a parameterless Create call.
 */
using FrameworkBO.FormattingTemplates;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ITextControlFactory
    {
        ITextControl Create();
    }
}
