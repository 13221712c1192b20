/*
 * Extends the base delegate checks with rights for acting as an EMR provider. Creating
 * prescriptions and orders is checked from a Provider. Completing notes and sending orders are
 * checked from an ObjectContext and a provider Guid. A separate check covers Rx discontinue
 * rights.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDelegateSecurityService : IDelegateSecurityServiceBase
    {
        bool CanCreatePrescriptionAsEmrProvider(Provider provider);
        bool CanCreateOrderAsEmrProvider(Provider provider);
        bool CanCompleteNoteAsEmrProvider(ObjectContext context, System.Guid providerUid);
        bool CanSendOrderAsEmrProvider(ObjectContext context, System.Guid providerUid);
        bool HasRxDiscontinueRights();
    }
}
