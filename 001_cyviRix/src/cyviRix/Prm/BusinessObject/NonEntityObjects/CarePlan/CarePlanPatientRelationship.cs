using System;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.CarePlan
{
    /// <summary>
    /// How a person found for a care team stands to the patient: as a contact, a provider or a user of the practice
    /// (exactly one of the three is given), handed to the person mapping.
    /// </summary>
    public class CarePlanPatientRelationship
    {
        public CarePlanPatientRelationship(ObjectContext objectContext, Guid? contactUid, Guid? providerUid, Guid? userUid)
        {
            ObjectContext = objectContext;
            ContactUid = contactUid;
            ProviderUid = providerUid;
            UserUid = userUid;
        }

        public ObjectContext ObjectContext { get; private set; }
        public Guid? ContactUid { get; private set; }
        public Guid? ProviderUid { get; private set; }
        public Guid? UserUid { get; private set; }
    }
}
