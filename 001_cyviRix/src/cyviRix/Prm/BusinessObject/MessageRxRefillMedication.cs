/*
 * MessageRxRefillMedication is one medication of a refill request, tied to its MessageRxRefill by
 * MessageRxRefillUid. It carries the requested medication text, its own answer and comment, and
 * who last modified it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageRxRefillMedication : EntityObject
    {
        public Guid MessageRxRefillMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The answer for this medication alone, separate from the request's AcceptRefillRequest;
        /// nothing here keeps the two in step.
        /// </summary>
        public int AcceptRefillRequest { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MedicationRequested { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MessageRxRefillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// A bare uid with no matching object property.
        /// </summary>
        public Guid RelPatientMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public RelVisitMedication RelVisitMedication { get { return GetRelatedObject<RelVisitMedication>("RelVisitMedicationUid"); } set { SetRelatedObject("RelVisitMedicationUid", value); } }
        public string ResponseComment { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MessageRxRefillMedicationFactory : ObjectFactory<MessageRxRefillMedication>
    {
        public MessageRxRefillMedicationFactory(ObjectContext context) : base(context) { }
    }
}
