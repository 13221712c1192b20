/*
 * An empty marker type; any behaviour is inherited from Feature of itself.
 */
namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Features
{
    public class NOW_FNC : Feature<NOW_FNC>
    {
    }
}
