using System;
using System.Collections.Generic;

namespace Dralerex.Prescribe.Models.ServiceContracts.Eligibility
{
    /// <summary>
    /// Represents patient insurance information.  This was previously
    /// called Service.Core.Models.Eligibility.Eligibility.
    /// </summary>
    public class Eligibility
    {
        /// <summary>
        /// The ID of the eligibility record.
        /// </summary>
        public long EligibilityID { get; set; }

        /// <summary>
        /// ID of the eligibility request associated with this eligibility record.
        /// </summary>
        public long EligibilityRequestID { get; set; }

        /// <summary>
        /// The subscriber associated with these insurance coverage details.  This is not necessarily
        /// the patient themselves.
        /// </summary>
        public Subscriber Subscriber { get; set; }

        /// <summary>
        /// The patient associated with these insurance coverage details.  This is not necessarily the
        /// subscriber.
        /// </summary>
        public Subscriber Patient { get; set; }

        /// <summary>
        /// The alternate ID for the eligibility record.  This is often the ID of the patient within the
        /// insurance provider's system.
        /// </summary>
        public string AlternativeID { get; set; }

        /// <summary>
        /// The BIN number associated with this insurance coverage.  This indicates which retail network
        /// provider this insurance coverage is with.
        /// </summary>
        public string BinNumber { get; set; }

        /// <summary>
        /// The card holder ID associated with this insurance coverage.  Pharmacies will be able to use
        /// this to identify the cardholder in retail and/or mail services pharmacy networks.
        /// </summary>
        public string CardholderID { get; set; }

        /// <summary>
        /// The name of the card holder for this insurance coverage plan.
        /// </summary>
        public string CardholderName { get; set; }

        /// <summary>
        /// The ID of the insurance copay service.
        /// </summary>
        public string CopayID { get; set; }

        /// <summary>
        /// The ID representing the insurance coverage.
        /// </summary>
        public string CoverageID { get; set; }

        /// <summary>
        /// The ID of the insurance plan's formulary.
        /// </summary>
        public string FormularyID { get; set; }

        /// <summary>
        /// The group ID for the subscriber.
        /// </summary>
        public string GroupID { get; set; }

        /// <summary>
        /// Indicates whether the patient is covered by a long term care coverage plan.  This means the
        /// prescriber should send prescriptions to a pharmacy that supports long term care for the patient,
        /// for example a facility in a nursing home.
        /// </summary>
        public bool? HasLongTermCare { get; set; }

        /// <summary>
        /// Indicates whether the patient is covered by mail order care plan.  This means the prescriber
        /// should send prescriptions to a pharmacy that supports mail order drugs.
        /// </summary>
        public bool? HasMailOrder { get; set; }

        /// <summary>
        /// The mail order insurance type code.
        /// </summary>
        public string MailOrderInsuranceTypeCode { get; set; }

        /// <summary>
        /// Indicates whether the patient is covered by a specialty pharmacy care plan.  This means the
        /// prescriber should send prescriptions to a pharmacy that supports specialty pharmacy for the patient.
        /// </summary>
        public bool? HasSpecialtyPharmacy { get; set; }

        /// <summary>
        /// Indicates whether the patient is covered by a retail care plan.  This means the prescriber
        /// should send prescriptions to a pharmacy that supports retail drugs.
        /// </summary>
        public bool? HasRetail { get; set; }

        /// <summary>
        /// The retail insurance type code.
        /// </summary>
        public string RetailInsuranceTypeCode { get; set; }

        /// <summary>
        /// The ID of the rest of the insurance healthplan.  Also known as the "PlanID".  This is the
        /// insurer's ID for this patient.
        /// </summary>
        public string HealthPlanID { get; set; }

        /// <summary>
        /// The name of the healthplan associated with this insurance coverage.
        /// </summary>
        public string HealthPlanName { get; set; }

        /// <summary>
        /// The ID of the insurer (as distinct from the healtplan.)  This is part of the insurer's
        /// internal management system and is not used directly for drug ordering purposes.
        /// </summary>
        public string PayerMemberID { get; set; }

        /// <summary>
        /// The name of the payer.  This is the name of the insurer responsible for the insurance
        /// healthplan and coverage details.
        /// </summary>
        public string PayerName { get; set; }

        /// <summary>
        /// The payer's ID of the insurance Payer.  This is part of the insurer's
        /// internal management system and is not used directly for drug ordering purposes.
        /// </summary>
        public string PayerParticipantID { get; set; }

        /// <summary>
        /// Insurance agency-specific data.
        /// </summary>
        public string MutuallyDefined { get; set; }

        /// <summary>
        /// The processor control number.
        /// </summary>
        public string ProcessorControlNumber { get; set; }

        /// <summary>
        /// The insurance policy ID.
        /// </summary>
        public string PolicyID { get; set; }

        /// <summary>
        /// Indicates whether the patient passed in the eligibility request and the patient
        /// on the insurance record were successfully matched.
        /// </summary>
        public bool IsPatientMatched { get; set; }

        /// <summary>
        /// Indicates whether or not the patient is a dependent of the subscriber.  This
        /// is true if the patient is not the same person as the subscriber (i.e. the
        /// patient and subscriber have different IDs.)
        /// </summary>
        public bool? IsDependent { get; set; }

        /// <summary>
        /// The control number of the prescriptions that contained the information used to check eligibility.
        /// </summary>
        public string ControlNumber { get; set; }

        /// <summary>
        /// The sequence number of the information used to check eligibility.  When a patient has
        /// multiple insurance plans (primary health insurance and pharmacy carrier, for example),
        /// the different plans are sometimes referred to as a sequence.
        /// </summary>
        public string Sequence { get; set; }

        /// <summary>
        /// The relationship code.
        /// </summary>
        public string RelationshipCode { get; set; }

        /// <summary>
        /// The person code, center-wide or other custom ID representing the patient.
        /// </summary>
        public string PersonCode { get; set; }

        /// <summary>
        /// The name of the group, e.g. "Twilight Zone"
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Any errors that occurred while fetching the patient's insurance information.
        /// </summary>
        public List<EligibilityError> Errors { get; set; }

        /// <summary>
        /// The date the eligibility information was created.
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Indicates whether or not the insurance healtplan supports Real-Time Pay Benefits (RTPB).  This
        /// means that the provider is able to retrieve the amount of drug coverage and patient copay before
        /// the prescriptions are sent.
        /// </summary>
        public bool? IsRTPBSupported { get; set; }
    }
}
