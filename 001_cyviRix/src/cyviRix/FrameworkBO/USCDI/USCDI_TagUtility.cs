/*
 * Holds the two delimiters that wrap a note-type name in a marker field.
 */
namespace cyviRix.FrameworkBO.USCDI
{
    public class USCDI_TagUtility
    {
        public const string fieldTagBefore = "[#[";
        public const string fieldTagAfter = "]#]";
    }
}
