/*
 * Maps an aqn string to the IMacroAction that handles it.
 */
namespace cyviRix.FrameworkBO.Interfaces.FND.Macros
{
    public interface IMacroActionFactory
    {
        IMacroAction GetAction(string aqn);
    }
}
