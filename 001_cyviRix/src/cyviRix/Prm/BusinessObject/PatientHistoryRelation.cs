using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A to-many relation of PatientHistory objects (Patient.PatientHistoryPatient).</summary>
    public class PatientHistoryRelation : RelatedObjectList<PatientHistory> { }
}
