/*
 * An empty marker type; any behaviour is inherited from Feature of itself.
 */
namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Features
{
    public class Surescripts_RepresentativeFormularyService : Feature<Surescripts_RepresentativeFormularyService>
    {
    }
}
