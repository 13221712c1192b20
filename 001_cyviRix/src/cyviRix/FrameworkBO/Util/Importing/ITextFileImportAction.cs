/*
 * Action run on imported text content, returning a bool result.
 */
namespace cyviRix.FrameworkBO.Util.Importing
{
    public interface ITextFileImportAction
    {
        bool Perform( string importedContent );
    }
}
