/*
 * An empty marker type; any behaviour is inherited from Feature of itself.
 */
namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Features
{
    public class TerminologyApi_IMOCodeSearch : Feature<TerminologyApi_IMOCodeSearch>
    {
    }
}
