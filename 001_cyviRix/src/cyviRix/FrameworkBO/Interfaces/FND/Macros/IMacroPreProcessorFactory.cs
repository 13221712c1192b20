/*
 * Maps an aqn string to the IMacroPreProcessor that handles it.
 */
namespace cyviRix.FrameworkBO.Interfaces.FND.Macros
{
    public interface IMacroPreProcessorFactory
    {
        IMacroPreProcessor GetPreProcessor(string aqn);
    }
}
