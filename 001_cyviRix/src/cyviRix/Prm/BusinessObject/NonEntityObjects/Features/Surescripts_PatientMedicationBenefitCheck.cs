/*
 * An empty marker type; any behaviour is inherited from Feature of itself.
 */
namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Features
{
    public class Surescripts_PatientMedicationBenefitCheck : Feature<Surescripts_PatientMedicationBenefitCheck>
    {
    }
}
