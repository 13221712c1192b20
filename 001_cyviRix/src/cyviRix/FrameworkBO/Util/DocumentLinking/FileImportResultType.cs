/*
 * Outcome of a file import: imported, too large, or a fatal error.
 */
namespace cyviRix.FrameworkBO.Util.DocumentLinking
{
    public enum FileImportResultType
    {
        Imported
        , TooLarge
        , ErrorCannotContinue
    }
}
