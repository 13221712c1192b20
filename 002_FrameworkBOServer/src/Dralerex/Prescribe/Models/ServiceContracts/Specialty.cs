/*
 * Defines the fixed set of provider specialties as an enum whose 95 members each carry a display
 * label through the Description attribute imported here. The numeric values are implicit, counting
 * from zero in declaration order. The members are listed in alphabetical order of their labels,
 * ignoring case, so position, label and number stay aligned only while that order is kept.
 */
using Dralerex.Prescribe.Models.Attributes;

namespace Dralerex.Prescribe.Models.ServiceContracts
{
    /// <summary>
    /// With no explicit values, each member's number is its position in the list. Inserting or
    /// removing an entry anywhere but the end renumbers every later member. That changes the
    /// meaning of any stored or transmitted integer form, while names and labels stay the same.
    /// </summary>
    public enum Specialty
    {
        /// <summary>
        /// Agencies is 0, so it is also default(Specialty). An unset field or a zeroed value of
        /// this type reads as Agencies rather than as no specialty, since the enum has no empty
        /// member.
        /// </summary>
        [Description("Agencies")]
        Agencies,

        /// <summary>
        /// Labels cannot always be rebuilt from identifiers: the slash in "Allergist/Immunologist"
        /// is dropped from the name. Enum.Parse on the label text fails for such members, so
        /// text-to-member mapping has to compare against the labels, not the names.
        /// </summary>
        [Description("Allergist/Immunologist")]
        AllergistImmunologist,

        [Description("Anesthesiologist")]
        Anesthesiologist,

        [Description("Assistant")]
        Assistant,

        [Description("Audiologist")]
        Audiologist,

        [Description("Bariatrician")]
        Bariatrician,

        [Description("Behavioral Health Provider")]
        BehavioralHealthProvider,

        [Description("Cardiologist")]
        Cardiologist,

        [Description("Cardiology Technologist")]
        CardiologyTechnologist,

        /// <summary>
        /// Identifier casing follows the label's words, so a lower-case second word yields names
        /// like Cardiovascularsurgeon. Case-sensitive Enum.Parse needs that exact spelling.
        /// </summary>
        [Description("Cardiovascular surgeon")]
        Cardiovascularsurgeon,

        [Description("Chiropractor")]
        Chiropractor,

        [Description("Colorectal surgeon")]
        Colorectalsurgeon,

        [Description("Dental hygienist")]
        Dentalhygienist,

        [Description("Dental Provider")]
        DentalProvider,

        [Description("Dentist")]
        Dentist,

        [Description("Dermatologist")]
        Dermatologist,

        [Description("Dietitian/Nutritionist")]
        DietitianNutritionist,

        [Description("Electrodiagnostic Medicine")]
        ElectrodiagnosticMedicine,

        [Description("Emergency Medicine")]
        EmergencyMedicine,

        [Description("Emergency Medicine Technician")]
        EmergencyMedicineTechnician,

        [Description("Endocrinologist")]
        Endocrinologist,

        [Description("Eye and Vision Services Technologist")]
        EyeandVisionServicesTechnologist,

        [Description("Family Physician")]
        FamilyPhysician,

        [Description("Gastroenterologist")]
        Gastroenterologist,

        [Description("General surgeon")]
        Generalsurgeon,

        [Description("Geneticist")]
        Geneticist,

        [Description("Gerontologist")]
        Gerontologist,

        [Description("Gynecologist")]
        Gynecologist,

        [Description("Hand surgeon")]
        Handsurgeon,

        [Description("Health Care Facilities")]
        HealthCareFacilities,

        [Description("Health Info Specialist")]
        HealthInfoSpecialist,

        [Description("Hearing Service Provider")]
        HearingServiceProvider,

        [Description("Hematologist")]
        Hematologist,

        [Description("Hepatologist")]
        Hepatologist,

        [Description("Hospitalist")]
        Hospitalist,

        [Description("Infectious Disease")]
        InfectiousDisease,

        [Description("Internist")]
        Internist,

        [Description("Lab Technician")]
        LabTechnician,

        [Description("Legal Medicine")]
        LegalMedicine,

        [Description("Marriage and Family Therapist")]
        MarriageandFamilyTherapist,

        [Description("Medical Examiner")]
        MedicalExaminer,

        [Description("Midwife")]
        Midwife,

        [Description("Neonatologist")]
        Neonatologist,

        [Description("Nephrologist")]
        Nephrologist,

        [Description("Neurologist")]
        Neurologist,

        [Description("Neurosurgeon")]
        Neurosurgeon,

        [Description("Nuclear Medicine")]
        NuclearMedicine,

        [Description("Nurse")]
        Nurse,

        [Description("Nurse Anesthetist")]
        NurseAnesthetist,

        [Description("Nurse Practitioner")]
        NursePractitioner,

        [Description("Nursing care technician")]
        Nursingcaretechnician,

        [Description("Nursing Service Related Provider")]
        NursingServiceRelatedProvider,

        /// <summary>
        /// OBNurse (52) and OBGyn (53) differ only by the label's space versus slash. Both sort
        /// ahead of "Occupational Therapist" (54) because case is ignored, so "OB" compares as "ob"
        /// and 'b' precedes 'c'.
        /// </summary>
        [Description("OB Nurse")]
        OBNurse,

        [Description("OB/Gyn")]
        OBGyn,

        [Description("Occupational Therapist")]
        OccupationalTherapist,

        [Description("Oncologist")]
        Oncologist,

        [Description("Ophthalmologist")]
        Ophthalmologist,

        [Description("Optometrist")]
        Optometrist,

        [Description("Oral and Maxillofacial Surgeon")]
        OralandMaxillofacialSurgeon,

        [Description("Orthopedic Surgeon")]
        OrthopedicSurgeon,

        [Description("Osteopathic Manipulative Treatment")]
        OsteopathicManipulativeTreatment,

        [Description("Other Service Provider")]
        OtherServiceProvider,

        [Description("Other Technologist")]
        OtherTechnologist,

        [Description("Otolaryngologist")]
        Otolaryngologist,

        [Description("Pain management specialist")]
        Painmanagementspecialist,

        [Description("Pathologist")]
        Pathologist,

        [Description("Pathology Technician")]
        PathologyTechnician,

        [Description("Pediatrician")]
        Pediatrician,

        [Description("Pharmacist")]
        Pharmacist,

        [Description("Pharmacologist")]
        Pharmacologist,

        [Description("Pharmacy Technician")]
        PharmacyTechnician,

        [Description("Physical Medicine Specialist")]
        PhysicalMedicineSpecialist,

        [Description("Physical Therapist")]
        PhysicalTherapist,

        [Description("Physician Assistant")]
        PhysicianAssistant,

        [Description("Plastic surgeon")]
        Plasticsurgeon,

        [Description("Podiatrist")]
        Podiatrist,

        [Description("Preventive Medicine")]
        PreventiveMedicine,

        [Description("Psychiatrist")]
        Psychiatrist,

        [Description("Psychologist")]
        Psychologist,

        [Description("Pulmonologist")]
        Pulmonologist,

        [Description("Radiologist")]
        Radiologist,

        [Description("Radiology Technologist")]
        RadiologyTechnologist,

        [Description("Rehabilitation Counselor")]
        RehabilitationCounselor,

        [Description("Rehabilitative Service Provider")]
        RehabilitativeServiceProvider,

        [Description("Respiratory Technologist")]
        RespiratoryTechnologist,

        [Description("Respiratory Therapist")]
        RespiratoryTherapist,

        [Description("Rheumatologist")]
        Rheumatologist,

        [Description("Social Worker")]
        SocialWorker,

        [Description("Speech specialist")]
        Speechspecialist,

        [Description("Suppliers")]
        Suppliers,

        [Description("Surgical oncologist")]
        Surgicaloncologist,

        [Description("Therapist/Counselor")]
        TherapistCounselor,

        [Description("Transplant surgeon")]
        Transplantsurgeon,

        [Description("Transportation Services")]
        TransportationServices,

        /// <summary>
        /// Urologist is the last and highest value, 94. A cast such as (Specialty)95 still compiles
        /// and runs but names no member, so Enum.IsDefined returns false for it.
        /// </summary>
        [Description("Urologist")]
        Urologist
    }
}
